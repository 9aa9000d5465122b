// Stand-in for the TaskScheduler package (Microsoft.Win32.TaskScheduler, a wrapper of the Windows Task
// Scheduler), which throws NotSupportedException under Mono: only the members this project calls.
// Registered tasks are kept as XML files in a folder tree named by the environment variable
// IXVEVO_TASKS (default: <LocalApplicationData>/ixvevo/Tasks): task folder "\A\B" is the folder
// A/B there and task "T" in it is the file T.xml. Nothing runs them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace Microsoft.Win32.TaskScheduler
{
    public sealed class TaskService : IDisposable
    {
        /// <summary>
        /// The folder that holds the root task folder.
        /// </summary>
        private static string StorePath
        {
            get
            {
                return Environment.GetEnvironmentVariable("IXVEVO_TASKS")
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ixvevo", "Tasks");
            }
        }

        public TaskFolder RootFolder
        {
            get { return new TaskFolder(StorePath); }
        }

        /// <summary>
        /// Null when the folder does not exist.
        /// </summary>
        public TaskFolder GetFolder(string folderName)
        {
            var folder = TaskFolder.Combine(StorePath, folderName);
            return Directory.Exists(folder) ? new TaskFolder(folder) : null;
        }

        public TaskDefinition NewTask()
        {
            return new TaskDefinition();
        }

        /// <summary>
        /// Nothing is released here, unlike the library's TaskService, which releases its
        /// connection to the Task Scheduler on Dispose.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public sealed class TaskFolder
    {
        private static readonly XmlSerializer s_Serializer = new XmlSerializer(typeof(TaskDefinition));
        private readonly string m_Path;

        internal TaskFolder(string path)
        {
            m_Path = path;
        }

        internal static string Combine(string path, string folderName)
        {
            return Path.Combine(new[] { path }.Concat(folderName.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries)).ToArray());
        }

        /// <summary>
        /// sddlForm is ignored in this stub; the library applies it as the new folder's security
        /// descriptor.
        /// </summary>
        public TaskFolder CreateFolder(string subFolderName, string sddlForm, bool exceptionOnExists)
        {
            var folder = Combine(m_Path, subFolderName);
            if (exceptionOnExists && Directory.Exists(folder))
            {
                throw new IOException("The task folder already exists: " + subFolderName);
            }

            Directory.CreateDirectory(folder);
            return new TaskFolder(folder);
        }

        public IEnumerable<Task> GetTasks()
        {
            return Directory.GetFiles(m_Path, "*.xml").Select(Read).ToArray();
        }

        /// <summary>
        /// Creates the task, or replaces the one of that name.
        /// </summary>
        public Task RegisterTaskDefinition(string path, TaskDefinition definition)
        {
            using (var stream = File.Create(Path.Combine(m_Path, path + ".xml")))
            {
                s_Serializer.Serialize(stream, definition);
            }

            return new Task(path, definition);
        }

        public void DeleteTask(string name, bool exceptionOnNotFound)
        {
            var file = Path.Combine(m_Path, name + ".xml");
            if (exceptionOnNotFound && !File.Exists(file))
            {
                throw new FileNotFoundException("The task does not exist: " + name);
            }

            File.Delete(file);
        }

        private static Task Read(string file)
        {
            using (var stream = File.OpenRead(file))
            {
                return new Task(Path.GetFileNameWithoutExtension(file), (TaskDefinition)s_Serializer.Deserialize(stream));
            }
        }
    }

    public sealed class Task
    {
        internal Task(string name, TaskDefinition definition)
        {
            Name = name;
            Definition = definition;
        }

        public string Name { get; }

        public TaskDefinition Definition { get; }
    }

    public sealed class TaskDefinition
    {
        public TaskPrincipal Principal { get; set; } = new TaskPrincipal();

        public TaskRegistrationInfo RegistrationInfo { get; set; } = new TaskRegistrationInfo();

        public TaskSettings Settings { get; set; } = new TaskSettings();

        public ActionCollection Actions { get; set; } = new ActionCollection();

        public TriggerCollection Triggers { get; set; } = new TriggerCollection();
    }

    public sealed class TaskPrincipal
    {
        public TaskRunLevel RunLevel { get; set; }
    }

    public sealed class TaskRegistrationInfo
    {
        public string Description { get; set; }
    }

    public sealed class TaskSettings
    {
        public TaskCompatibility Compatibility { get; set; }

        public bool DisallowStartIfOnBatteries { get; set; } = true;

        public bool StopIfGoingOnBatteries { get; set; } = true;
    }

    public sealed class ActionCollection : List<ExecAction>
    {
    }

    public sealed class ExecAction
    {
        public ExecAction()
        {
        }

        public ExecAction(string path, string arguments)
        {
            Path = path;
            Arguments = arguments;
        }

        public string Path { get; set; }

        public string Arguments { get; set; }
    }

    public sealed class TriggerCollection : List<Trigger>
    {
    }

    [XmlInclude(typeof(WeeklyTrigger))]
    public abstract class Trigger : IDisposable
    {
        public DateTime StartBoundary { get; set; }

        public void Dispose()
        {
        }
    }

    public sealed class WeeklyTrigger : Trigger
    {
        public DaysOfTheWeek DaysOfWeek { get; set; } = DaysOfTheWeek.Sunday;

        public short WeeksInterval { get; set; } = 1;
    }

    [Flags]
    public enum DaysOfTheWeek : short
    {
        Sunday = 0x1,
        Monday = 0x2,
        Tuesday = 0x4,
        Wednesday = 0x8,
        Thursday = 0x10,
        Friday = 0x20,
        Saturday = 0x40
    }

    public enum TaskRunLevel
    {
        LUA,
        Highest
    }

    public enum TaskCompatibility
    {
        AT,
        V1,
        V2,
        V2_1,
        V2_2,
        V2_3
    }
}
