/*
 * Hands out transaction ids: the first call picks a random start from 0 to 65534, and each later
 * call returns the previous id plus one.
 */
using System.Security.Cryptography;

namespace ZenviVel.ProArtAgentApp.AIOTDevice
{
    public class TransactionIdGenerator
    {
        /// <summary>
        /// -1 means no id has been issued yet.
        /// </summary>
        protected static int gTransactionId = -1;

        public static int generateTransId()
        {
            int transId = -1;
            if (TransactionIdGenerator.gTransactionId == -1)
            {
                transId = TransactionIdGenerator.gTransactionId = RandomNumberGenerator.GetInt32(65535) & 65535;
            }
            else
            {
                transId = TransactionIdGenerator.gTransactionId = TransactionIdGenerator.gTransactionId + 1;
            }
            return transId;
        }
    }
}
