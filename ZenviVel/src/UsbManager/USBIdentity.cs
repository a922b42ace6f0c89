/*
 * Wraps a product ID and vendor ID pair as a value that compares and hashes by both strings, so it
 * can key a dictionary. Equality is case-sensitive, so "0bda" and "0BDA" differ.
 */
using System;

namespace ZenviVel.UsbManager
{
    public class USBIdentity
    {
        private string PID { get; set; } = "";
        private string VID { get; set; } = "";

        public USBIdentity(string PID, string VID)
        {
            this.PID = PID;
            this.VID = VID;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (obj is USBIdentity)
                return this.Equals((USBIdentity)obj);

            return false;
        }

        public bool Equals(USBIdentity other)
        {
            return PID.Equals(other.PID) && VID.Equals(other.VID);
        }

        public override int GetHashCode()
        {
            // Hashes the same two fields that Equals compares, so equal identities always land in
            // the same bucket.
            return HashCode.Combine(PID, VID);
        }

        public override string ToString()
        {
            return "PID:" + PID + ", VID:" + VID;
        }
    }
}
