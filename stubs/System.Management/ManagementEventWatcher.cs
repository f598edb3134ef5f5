// Stand-in for Windows WMI (System.Management) that replays events from EPAD_WMI_EVENTS.
using System.IO;
using System.Text;
using System.Threading;

namespace System.Management
{
    /// <summary>
    /// Follows the file named by EPAD_WMI_EVENTS from its end at Start, and raises each whole line
    /// appended later ("created PATH" or "deleted PATH") on the watcher's own background thread,
    /// if the line's kind matches the query's EventClassName.
    /// </summary>
    public class ManagementEventWatcher : IDisposable
    {
        private const int PollMilliseconds = 100;

        private readonly WqlEventQuery query;
        private readonly object sync = new object();
        private Thread thread;
        private ManualResetEvent stopSignal;

        public ManagementEventWatcher(ManagementScope scope, WqlEventQuery query)
        {
            this.query = query;
        }

        public event EventArrivedEventHandler EventArrived;

        public void Start()
        {
            string path = Environment.GetEnvironmentVariable("EPAD_WMI_EVENTS");
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            lock (sync)
            {
                if (thread != null)
                {
                    return;
                }

                long offset = File.Exists(path) ? new FileInfo(path).Length : 0;
                ManualResetEvent signal = new ManualResetEvent(false);
                stopSignal = signal;
                thread = new Thread(() => Follow(path, offset, signal));
                thread.IsBackground = true;
                thread.Name = "WMI stand-in watcher";
                thread.Start();
            }
        }

        public void Stop()
        {
            Thread stopped;
            lock (sync)
            {
                if (thread == null)
                {
                    return;
                }

                stopSignal.Set();
                stopped = thread;
                thread = null;
                stopSignal = null;
            }

            // A handler may call Stop on the watcher thread itself, which must not wait for itself.
            if (stopped != Thread.CurrentThread)
            {
                stopped.Join();
            }
        }

        public void Dispose()
        {
            Stop();
        }

        private void Follow(string path, long offset, ManualResetEvent signal)
        {
            do
            {
                try
                {
                    offset = ReadNewLines(path, offset, signal);
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    // The file may be missing or busy for a moment; try again at the next poll.
                }
            }
            while (!signal.WaitOne(PollMilliseconds));

            signal.Close();
        }

        /// <summary>Raises every whole line after offset and returns the offset past the last one.</summary>
        private long ReadNewLines(string path, long offset, ManualResetEvent signal)
        {
            if (!File.Exists(path))
            {
                return 0;
            }

            byte[] bytes;
            using (FileStream stream = new FileStream(
                path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            {
                if (stream.Length < offset)
                {
                    offset = 0; // the file was truncated or replaced: follow it from its start
                }

                stream.Seek(offset, SeekOrigin.Begin);
                bytes = new byte[stream.Length - offset];
                int read = 0, n;
                while (read < bytes.Length && (n = stream.Read(bytes, read, bytes.Length - read)) > 0)
                {
                    read += n;
                }
                Array.Resize(ref bytes, read);
            }

            int end = Array.LastIndexOf(bytes, (byte)'\n');
            if (end < 0)
            {
                return offset;
            }

            string text = Encoding.UTF8.GetString(bytes, 0, end);
            foreach (string line in text.Split('\n'))
            {
                if (signal.WaitOne(0))
                {
                    break;
                }
                Raise(line.TrimEnd('\r'));
            }
            return offset + end + 1;
        }

        private void Raise(string line)
        {
            string eventClass;
            if (line.StartsWith("created ", StringComparison.Ordinal))
            {
                eventClass = "__InstanceCreationEvent";
            }
            else if (line.StartsWith("deleted ", StringComparison.Ordinal))
            {
                eventClass = "__InstanceDeletionEvent";
            }
            else
            {
                return;
            }

            EventArrivedEventHandler handler = EventArrived;
            if (handler == null || !string.Equals(query.EventClassName, eventClass, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            ManagementBaseObject target = new ManagementBaseObject();
            target.Properties.Add("Dependent", line.Substring("created ".Length));
            ManagementBaseObject newEvent = new ManagementBaseObject();
            newEvent.Properties.Add("TargetInstance", target);

            try
            {
                handler(this, new EventArrivedEventArgs(newEvent));
            }
            catch (Exception)
            {
                // A failing handler must not end the watcher or the process.
            }
        }
    }
}
