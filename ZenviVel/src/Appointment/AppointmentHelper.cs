/*
 * Reads and writes appointment JSON files kept in two folders, a local one and a cloud one for
 * appointments received as CloudAppointmentData. The list readers deserialize every *.json file in
 * a folder and filter by model name, serial number or arrival state; some catch errors per file
 * and some around the whole loop. AddModifyCloudAppointment translates the cloud data, keeps the
 * stored Status when the content changed, saves through AppointmentData.SaveAppointment and then
 * hands the appointment to TaskSchedulerHelper unless its time has arrived. Removal deletes the
 * scheduler task before the file, and enabling toggles existing Task Scheduler tasks for a model
 * and serial number.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Win32.TaskScheduler;
using Newtonsoft.Json;
using ZenviVel.DataType;
using ZenviVel.ProArtAgentApp.AIOTDevice.APIORM;
using ZenviVel.Utilities;
using PelneZaContracts.DataType;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace ZenviVel.Appointment
{
    public class AppointmentHelper
    {
        public static AppointmentData? GetAppointment(string id)
        {
            // Only the local folder is searched; the path is joined by plain concatenation, so
            // AppointmentPath must end with a separator.
            string filename = FileHelper.AppointmentPath + id + ".json";
            if (File.Exists(filename))
            {
                using StreamReader reader = new StreamReader(filename);
                string content = reader.ReadToEnd();
                // Malformed JSON or a read failure is not caught here and reaches the caller,
                // unlike the per-file handling in the list readers.
                AppointmentData? appointment = JsonConvert.DeserializeObject<AppointmentData>(content);
                return appointment;
            }

            return null;
        }

        public static List<AppointmentData> GetAppointments(string modelName, string serialNumber, ILogger? logger = null)
        {
            List<AppointmentData> appoints = new List<AppointmentData>();

            // Listed outside the try, so a missing folder throws to the caller; errors inside the
            // loop only skip that one file.
            string[] files = Directory.GetFiles(FileHelper.AppointmentPath, "*.json");
            foreach (var appointmentFilePath in files)
            {
                try
                {
                    string json = File.ReadAllText(appointmentFilePath, System.Text.Encoding.UTF8);
                    AppointmentData? appointment = JsonConvert.DeserializeObject<AppointmentData>(json);
                    if (appointment != null)
                    {
                        // Both must match with string.Equals, an ordinal, case-sensitive
                        // comparison.
                        if (appointment.ModelName.Equals(modelName) && appointment.SerialNumber.Equals(serialNumber))
                        {
                            appoints.Add(appointment);
                        }
                    }
                }
                catch (Exception e)
                {
                    if (logger != null)
                    {
                        logger.LogError("[$CLASS$][$METHOD$]Files:" + appointmentFilePath + " - " + e.Message);
                    }
                }
            }

            // Sorted by AppointmentData.CompareTo, newest CreatedDate first.
            appoints.Sort();

            return appoints;
        }

        public static string GetNewID()
        {
            string id = "";
            while (true) /* Check ID exist. */
            {
                // Format "B" gives a GUID in braces; the loop repeats only if a local file already
                // uses that ID, and the cloud folder is not checked.
                id = Guid.NewGuid().ToString("B", CultureInfo.InvariantCulture);
                if (GetAppointment(id) == null)
                    break;
            }
            return id;
        }

        public static List<AppointmentData> GetAllAppointments(ILogger? logger = null)
        {
            List<AppointmentData> appoints = new List<AppointmentData>();

            try
            {
                // The try wraps the whole loop, so the first unreadable or malformed file ends the
                // scan and the appointments read before it are returned, unsorted.
                string[] files = Directory.GetFiles(FileHelper.AppointmentPath, "*.json");
                foreach (var appointmentFilePath in files)
                {
                    string json = File.ReadAllText(appointmentFilePath, System.Text.Encoding.UTF8);
                    
                    AppointmentData? appointment = JsonConvert.DeserializeObject<AppointmentData>(json);

                    if (appointment != null)
                    {
                        appoints.Add(appointment);
                    }
                }
            }
            catch(Exception ex)
            {
                if (logger != null)
                {
                    logger.LogError("[$CLASS$][$METHOD$]" + ex.Message);
                }
            }
            return appoints;
        }

        #region Cloud side appointments

        public static AppointmentData? GetCloudAppointment(string id)
        {
            string filename = id + ".json";
            var filepath = Path.GetFullPath(FileHelper.CloudAppointmentPath);
            // A null from FileHelper.SafeReadAllText means no readable file and gives null here.
            string? data = FileHelper.SafeReadAllText(filepath, filename);
            if (data == null)
            {
                return null;
            }
            // Deserialization is outside any try, so malformed content throws to the caller.
            AppointmentData? appointment = JsonConvert.DeserializeObject<AppointmentData>(data);
            return appointment;
        }

        public static List<AppointmentData> GetCloudAppointments(string serialNumber, ILogger? logger = null)
        {
            List<AppointmentData> appoints = new List<AppointmentData>();

            string[] files = Directory.GetFiles(FileHelper.CloudAppointmentPath, "*.json");
            foreach (var appointmentFilePath in files)
            {
                try
                {
                    string json = File.ReadAllText(appointmentFilePath, System.Text.Encoding.UTF8);
                    AppointmentData? appointment = JsonConvert.DeserializeObject<AppointmentData>(json);
                    if (appointment != null)
                    {
                        // Matches on serial number only; model name plays no part for cloud
                        // appointments.
                        if (appointment.SerialNumber.Equals(serialNumber))
                        {
                            // Ignore time is arrived and repeat is no repeat
                            if (appointment.IsTimeArrived && appointment.Repeat == RepeatPolicy.Single)
                                continue;
                            appoints.Add(appointment);
                        }
                    }
                }
                catch (Exception e)
                {
                    if (logger != null)
                    {
                        logger.LogError("[$CLASS$][$METHOD$]Files:" + appointmentFilePath + " - " + e.Message);
                    }
                }
            }

            return appoints;
        }

        public static List<AppointmentData> GetCloudAppointments(ILogger? logger = null)
        {
            List<AppointmentData> appoints = new List<AppointmentData>();

            string[] files = Directory.GetFiles(FileHelper.CloudAppointmentPath, "*.json");
            foreach (var file in files)
            {
                try
                {
                    // Rebuilds the path from the absolute cloud folder and the file name, pointing
                    // at the same file as the listed entry.
                    string appointmentFile = Path.Combine(Path.GetFullPath(FileHelper.CloudAppointmentPath), Path.GetFileName(file));
                    string json = File.ReadAllText(appointmentFile, System.Text.Encoding.UTF8);

                    AppointmentData? appointment = JsonConvert.DeserializeObject<AppointmentData>(json);
                    if (appointment != null)
                    {
                        // Ignore time is arrived and repeat is no repeat
                        if (appointment.IsTimeArrived && appointment.Repeat == RepeatPolicy.Single)
                            continue;
                        appoints.Add(appointment);
                    }
                }
                catch (Exception e)
                {
                    if (logger != null)
                    {
                        logger.LogError("[$CLASS$][$METHOD$]Files:" + file + " - " + e.Message);
                    }
                }
            }

            return appoints;
        }

        public static async System.Threading.Tasks.Task<bool> AddModifyCloudAppointment(string modelName, string sn, CloudAppointmentData data)
        {
            // The stored copy is looked up with appoId as its file name.
            AppointmentData? appointment = GetCloudAppointment(data.appoId);
            bool modifyFlag = false;

            if (appointment == null)
            {
                // A failed translation returns false before anything is saved or scheduled.
                appointment = data.TranslateToAppointment(modelName, sn);
                if (appointment == null)
                    return false;
                modifyFlag = true;
            }
            else
            {
                AppointmentData? cloudAppo = data.TranslateToAppointment(modelName, sn);
                if (cloudAppo == null)
                    return false;
                // On any member difference the translated content replaces the stored copy but
                // keeps the stored Status.
                if (!cloudAppo.Equals(appointment))
                {
                    cloudAppo.Status = appointment.Status;
                    appointment = cloudAppo;
                    modifyFlag = true;
                }
            }

            // Set before saving so SaveAppointment writes into the cloud folder whatever Source
            // the translation produced.
            appointment.Source = AppointmentSource.Cloud;

            if (modifyFlag)
            {
                // Set arrive to true on previous time range for non-repetitive.
                if (appointment.Repeat == RepeatPolicy.Single && (!appointment.StartDate.HasValue || appointment.StartDate.Value.ToUniversalTime() < DateTimeOffset.Now.ToUniversalTime()))
                {
                    appointment.IsTimeArrived = true;
                }

                // A failed save returns false and skips scheduling.
                if (!appointment.SaveAppointment())
                {
                    return false;
                }
            }
            // A pending appointment is passed to TaskSchedulerHelper on every call, changed or
            // not; an arrived one returns true without touching Task Scheduler.
            if (!appointment.IsTimeArrived)
            {
                string? path = RegistryHelper.InstalledPath;
                if (string.IsNullOrEmpty(path))
                {
                    // With no installed path from the registry, the running program's base
                    // directory is used.
                    path = System.AppDomain.CurrentDomain.BaseDirectory;
                }

                return await TaskSchedulerHelper.Instance.AddModifyAppointment(path, appointment);
            }
            return true;
        }

        public static async System.Threading.Tasks.Task<bool> RemoveCloudAppointment(string id)
        {
            bool result = false;
            try
            {
                // The file is deleted only after the scheduler task is removed; if removal reports
                // false, the file stays and false is returned.
                if (await TaskSchedulerHelper.Instance.RemoveCloudAppointment(id))
                {
                    result = FileHelper.DeleteCloudAppointment(id);
                }
                return result;
            }
            catch (Exception ex)
            {
                // An exception from either step is printed and reported as false.
                Console.WriteLine(ex.Message);
                return false;
            }
        }

        public static List<AppointmentData> GetAllCloudAppointments(ILogger? logger = null)
        {
            List<AppointmentData> appoints = new List<AppointmentData>();

            try
            {
                // Unlike GetCloudAppointments, arrived single appointments are included, and one
                // bad file stops the scan for the rest.
                string[] files = Directory.GetFiles(FileHelper.CloudAppointmentPath, "*.json");
                foreach (var file in files)
                {
                    string json = File.ReadAllText(file, System.Text.Encoding.UTF8);

                    AppointmentData? appointment = JsonConvert.DeserializeObject<AppointmentData>(json);

                    if (appointment != null)
                    {
                        appoints.Add(appointment);
                    }
                }
            }
            catch (Exception ex)
            {
                if (logger != null)
                {
                    logger.LogError("[$CLASS$][$METHOD$]" + ex.Message);
                }
            }
            return appoints;
        }

        #endregion

        private static void EnableAppointment(AppointmentData appointment, bool enabled, ILogger? logger = null)
        {
            try
            {
                using (TaskService ts = new TaskService())
                {
                    string taskPath = @"BRIVERIA\ZenviVel\Appointment\";
                    Microsoft.Win32.TaskScheduler.Task? task = ts.GetTask(taskPath + appointment.ID);
                    // A missing task is skipped silently; only exceptions are logged, and only
                    // when a logger is given.
                    if (task != null)
                    {
                        task.Enabled = enabled;
                    }
                }
            }
            catch (Exception e)
            {
                if (logger != null)
                {
                    logger.LogError("[$CLASS$][$METHOD$] Exception occurred : " + e.Message);
                    logger.LogError(e.StackTrace ?? "");
                }
            }
        }

        public static void EnableAllLocalAppointment(string modelname, string sn, bool enable)
        {
            // Only local appointments with exactly this model name and serial number are affected;
            // no logger is passed, so failures are not logged.
            List<AppointmentData> appoints = GetAppointments(modelname, sn);
            foreach (var item in appoints)
            {
                EnableAppointment(item, enable);
            }
        }
    }
}
