/*
 * Manages one weekly Windows scheduled task that launches the image download tool placed next to
 * this assembly. IsScheduled reads back the task's time and days, CreateSchedule replaces any
 * existing task with a new one, and DeleteSchedule removes it. All three locate the task by the
 * same folder and task name. Errors are logged and not thrown, so a failed create or delete is
 * visible only in the log.
 */
using ixvevo.OBVIZA.CPR.Helper;
using Microsoft.Win32.TaskScheduler;
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace ixvevo.OBVIZA.CPR.Components
{
    public static class ImageDownloadScheduler
    {
        /// <summary>
        /// Returns false when the folder, the task, or a weekly first trigger is missing, or when
        /// any call throws. In those cases time keeps its default of nine hours and days stays
        /// null.
        /// </summary>
        public static bool IsScheduled(out TimeSpan time, out DayOfWeek[] days)
        {
            Logging.HpLogger.Log.TraceIn();

            time = TimeSpan.FromHours(9);
            days = null;

            try
            {
                using (var taskService = new TaskService())
                {
                    var folder = taskService.GetFolder(s_ImageDownloadTaskFolder);
                    // SingleOrDefault throws if two tasks share the name. The catch then makes the
                    // method return false.
                    var task = folder?.GetTasks().SingleOrDefault(x => x.Name == s_ImageDownloadTaskName);
                    var weeklyTrigger = task?.Definition.Triggers[0] as WeeklyTrigger;

                    if (weeklyTrigger == null)
                    {
                        return false;
                    }

                    time = weeklyTrigger.StartBoundary.TimeOfDay;
                    // Converts the trigger's day flags into the DayOfWeek array that
                    // CreateSchedule accepts, so a value that is read can be passed back
                    // unchanged.
                    days = DayConverter.Convert(weeklyTrigger.DaysOfWeek);

                    return true;
                }
            }
            catch (Exception ex)
            {
                Logging.HpLogger.Log.Exception(ex, "VELLANEX Exception");
            }
            finally
            {
                Logging.HpLogger.Log.TraceOut();
            }

            return false;
        }

        public static void CreateSchedule(TimeSpan time, DayOfWeek[] days)
        {
            Logging.HpLogger.Log.TraceIn();

            // Deletes first so that a second call replaces the task instead of failing on a
            // duplicate. If the registration below then fails, no task remains.
            DeleteSchedule();

            try
            {
                using (var taskService = new TaskService())
                {
                    TaskDefinition taskDefinition = taskService.NewTask();
                    taskDefinition.Principal.RunLevel = TaskRunLevel.Highest;
                    taskDefinition.RegistrationInfo.Description = s_ImageDownloadTaskName;

                    using (WeeklyTrigger weeklyTrigger = new WeeklyTrigger())
                    {
                        weeklyTrigger.DaysOfWeek = DayConverter.Convert(days);
                        // The start date is today and the time of day comes from time. For
                        // example, a time of 9.5 hours gives today at 09:30, and the task then
                        // repeats on the chosen days every week.
                        weeklyTrigger.StartBoundary = DateTime.Today + time;
                        weeklyTrigger.WeeksInterval = 1;

                        taskDefinition.Actions.Add(new ExecAction(s_ImageDownloadToolPath, s_ImageDownloadToolParams));
                        taskDefinition.Triggers.Add(weeklyTrigger);
                        taskDefinition.Settings.Compatibility = TaskCompatibility.V2_3;
                        // These settings let the task start and keep running on battery power.
                        taskDefinition.Settings.DisallowStartIfOnBatteries = false;
                        taskDefinition.Settings.StopIfGoingOnBatteries = false;

                        // Creates the task folder under the root if needed, without throwing when
                        // it already exists, then registers the task there under the name that
                        // IsScheduled and DeleteSchedule look up.
                        taskService.RootFolder.CreateFolder(s_ImageDownloadTaskFolder, string.Empty, false).RegisterTaskDefinition(s_ImageDownloadTaskName, taskDefinition);
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.HpLogger.Log.Exception(ex, "VELLANEX Exception");
            }
            finally
            {
                Logging.HpLogger.Log.TraceOut();
            }
        }

        public static void DeleteSchedule()
        {
            Logging.HpLogger.Log.TraceIn();

            try
            {
                using (var taskService = new TaskService())
                {
                    var folder = taskService.GetFolder(s_ImageDownloadTaskFolder);
                    // Does nothing if the folder does not exist. Passing false stops DeleteTask
                    // from throwing when the task is absent.
                    folder?.DeleteTask(s_ImageDownloadTaskName, false);
                }
            }
            catch (Exception ex)
            {
                Logging.HpLogger.Log.Exception(ex, "VELLANEX Exception");
            }
            finally
            {
                Logging.HpLogger.Log.TraceOut();
            }
        }

        /// <summary>
        /// The tool path is worked out once from the executing assembly's location, so the tool
        /// must sit in the same directory.
        /// </summary>
        private static readonly string s_ImageDownloadToolPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "ixvevo.ImageDownloader.Tray.exe");
        private const string s_ImageDownloadToolParams = "";
        private const string s_ImageDownloadTaskName = "Image Download";
        private const string s_ImageDownloadTaskFolder = "\\HP\\HP Sure Recover";
    }
}
