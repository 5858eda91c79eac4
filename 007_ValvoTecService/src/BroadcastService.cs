/*
 * Starts and stops restreaming processes, keeping at most one live process per StreamBroadcast in
 * a dictionary guarded by a lock on itself. StartBroadcast checks its input, refuses a broadcast
 * whose process is still running, builds the command line, and records the new process and the
 * Running state. StopBroadcast takes the entry out under the lock and raises KillProcessEvent. It
 * then kills the process outside the lock and marks the broadcast Stopped.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Events;
using ValvoTec.Core.Service;
using ValvoTec.Model;
using ValvoTec.Model.Broadcast;

namespace ValvoTec.Service
{
    /// <summary>
    /// Broadcasts a channel's stream to a streaming server with one ffmpeg process per broadcast,
    /// the program found beside the client or on the PATH.
    /// </summary>
    public class BroadcastService : IBroadcastService
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly Dictionary<StreamBroadcast, Process> _processes = new Dictionary<StreamBroadcast, Process>();

        public event EventHandler<KillProcessEventArgs> KillProcessEvent;

        public ProcessFiringResult StartBroadcast(StreamBroadcast streamBroadcast)
        {
            if (streamBroadcast == null)
                return ProcessFiringResult.NullInput;
            if (string.IsNullOrEmpty(streamBroadcast.InputAddress) || string.IsNullOrEmpty(streamBroadcast.EndPoint))
                return ProcessFiringResult.IncorrectParameters;
            lock (_processes)
            {
                // An entry whose process has exited no longer blocks a start; the new process
                // replaces it in the dictionary.
                if (_processes.TryGetValue(streamBroadcast, out var running) && !running.HasExited)
                    return ProcessFiringResult.AlreadyRunning;
                var program = FindProgram();
                if (program == null)
                    return ProcessFiringResult.NonExistentProcess;
                // The scale filter keeps the width from HResolution, and -2 lets the height follow
                // the aspect ratio rounded to an even number; for example, 1280 gives
                // scale=1280:-2.
                var scale = string.IsNullOrEmpty(streamBroadcast.HResolution) ? "" : " -vf scale=" + streamBroadcast.HResolution + ":-2";
                // The input is read as RTSP over TCP and re-encoded to H.264 video and AAC audio
                // in an FLV container written to OutputAddress, with each address quoted.
                var arguments = (streamBroadcast.HWAcceleration ? "-hwaccel auto " : "") + "-rtsp_transport tcp -i \"" + streamBroadcast.InputAddress + "\""
                    + scale + " -c:v libx264 -preset veryfast -c:a aac -f flv \"" + streamBroadcast.OutputAddress + "\"";
                try
                {
                    var process = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false, CreateNoWindow = true });
                    _processes[streamBroadcast] = process;
                    streamBroadcast.State = StreamExecutionState.Running;
                    return ProcessFiringResult.Success;
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, "Error starting the broadcast");
                    return ProcessFiringResult.Failed;
                }
            }
        }

        public ProcessFiringResult StopBroadcast(StreamBroadcast streamBroadcast)
        {
            if (streamBroadcast == null)
                return ProcessFiringResult.NullInput;
            Process process;
            lock (_processes)
            {
                // An unknown broadcast returns NonExistentProcess without raising the event.
                if (!_processes.TryGetValue(streamBroadcast, out process))
                    return ProcessFiringResult.NonExistentProcess;
                _processes.Remove(streamBroadcast);
            }
            KillProcessEvent?.Invoke(this, new KillProcessEventArgs(streamBroadcast.Channel, streamBroadcast.EndPoint));
            try
            {
                // A failure to kill is only logged; the broadcast still ends Stopped and the
                // result is Stopped.
                if (!process.HasExited)
                    process.Kill();
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error stopping the broadcast");
            }
            streamBroadcast.State = StreamExecutionState.Stopped;
            return ProcessFiringResult.Stopped;
        }

        private static string FindProgram()
        {
            var names = new[] { "ffmpeg.exe", "ffmpeg" };
            var folders = new List<string> { AppDomain.CurrentDomain.BaseDirectory };
            // The application folder is searched before the PATH folders, and in each folder the
            // .exe name comes before the bare one; empty PATH entries are skipped.
            folders.AddRange((Environment.GetEnvironmentVariable("PATH") ?? "").Split(Path.PathSeparator));
            foreach (var folder in folders)
                foreach (var name in names)
                    if (!string.IsNullOrEmpty(folder) && File.Exists(Path.Combine(folder, name)))
                        return Path.Combine(folder, name);
            return null;
        }
    }
}
