using Microsoft.Extensions.Logging;
using Microsoft.Win32.TaskScheduler;
using PelneZaContracts.DataType;
using System;
using System.IO;
using System.Threading;

namespace PelneZa
{
    public static class TaskSchedulerHelper
    {
        private const string AgentTaskFolder = @"BRIVERIA\Agent\";

        /// <summary>
        /// Runs the agent once as a scheduled task of the console user, with the highest rights,
        /// waits for it and returns its exit code; -1 when it could not be run.
        /// </summary>
        public static int ExecuteAgentViaTaskManager(string arguments, ProductLine product, ILogger logger)
        {
            string installPath = AppInfoHelper.GetInstallPath(product);
            string taskPath = AgentTaskFolder + Guid.NewGuid().ToString("N");
            using var taskService = new TaskService();
            try
            {
                TaskDefinition td = taskService.NewTask();
                td.RegistrationInfo.Author = "BRIVERIA";
                td.Principal.LogonType = TaskLogonType.InteractiveToken;
                td.Principal.RunLevel = TaskRunLevel.Highest;
                string? user = ProcessExtensions.GetActiveUser();
                if (!string.IsNullOrEmpty(user))
                {
                    td.Principal.UserId = user;
                }
                td.Actions.Add(new ExecAction(Path.Combine(installPath, PelneZaServer.agentBinaryName), arguments, installPath));

                var task = taskService.RootFolder.RegisterTaskDefinition(taskPath, td);
                task.Run();
                // The task reports Running shortly after Run, and its result once it stops.
                var deadline = DateTime.Now.AddSeconds(30);
                do
                {
                    Thread.Sleep(200);
                } while ((task.State == TaskState.Running || task.State == TaskState.Queued) && DateTime.Now < deadline);

                logger.LogInformation("Agent task finished with {Result}", task.LastTaskResult);
                return task.LastTaskResult;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Run agent via Task Scheduler failed");
                return -1;
            }
            finally
            {
                taskService.RootFolder.DeleteTask(taskPath, false);
            }
        }
    }
}
