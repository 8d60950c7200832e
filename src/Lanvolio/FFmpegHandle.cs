/*
 * Runs the bundled ffmpeg.exe on a background worker to pull a 16 kHz audio track out of a
 * recorded video into a WAV file, then logs whether that worked. HandleProc starts a
 * BackgroundWorker whose DoWork calls HandleVideo and stores its outcome in the shared checkResult
 * field, and the completion handler reads that field to choose the log message. checkResult is
 * reset before each run. HandleVideo uses fixed input and output names, so HandleProc works
 * whether or not SetFileName was called.
 */
using EvsaNia;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;

using Baidu.Aip.Speech;
using System.ComponentModel;

namespace EvsaNia.Lanvolio
{
    class FFmpegHandle
    {
        public void SetFileName(string handlePath) 
        {
            // Null or empty paths are ignored, so any earlier value in HandleLocalPath is kept.
            if(string.IsNullOrEmpty(handlePath)) return;
            HandleLocalPath = handlePath;
        }

        public void HandleProc() 
        {
            // Cleared first so that a true left by an earlier run cannot be logged as success if
            // this run fails before HandleVideo sets it.
            checkResult = false;
            BackgroundWorker handleWorker = new BackgroundWorker();
            handleWorker.WorkerReportsProgress = false;
            handleWorker.DoWork += new DoWorkEventHandler(handleWorker_DoWork);
            handleWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(handleWorker_RunWorkerCompleted);
            // DoWork runs on a thread-pool thread. RunWorkerCompleted is raised through the
            // synchronization context that is current when RunWorkerAsync is called, so starting
            // this from the UI thread brings the log call back onto that thread.
            handleWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Written by the worker thread in DoWork and read in RunWorkerCompleted, which runs only
        /// after DoWork has returned.
        /// </summary>
        private bool checkResult = false;
        private void handleWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            checkResult = HandleVideo();
        }
        private void handleWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            ((BackgroundWorker)sender).Dispose();
            if (checkResult)
            {
                CylanexConstants.showLog("视频合成成功");
            }
            else 
            {
                CylanexConstants.showLog("视频合成失败");
            }
        }
        private string VideoLocalPath = string.Empty;
        private string AudioLocalPath = string.Empty;
        private string HandleLocalPath = string.Empty;

        private string APP_ID = "YOUR_APP_ID";
        private string API_KEY = "YOUR_API_KEY";
        private string SECRET_KEY = "YOUR_SECRET_KEY";

        private void recognizeSpeech()
        {
            var client = new Asr(APP_ID, API_KEY, SECRET_KEY);
            client.Timeout = 60000; // 修改超时时间
            byte[] data = File.ReadAllBytes("D:\\call_greeting.wav");

            var options = new System.Collections.Generic.Dictionary<string, object>{
                {"dev_pid", 1537}
            };
            client.Timeout = 120000;
            var result = client.Recognize(data, "wav", 16000, options);
        }
        public FFmpegHandle() 
        {
            
        }
        /// <summary>
        /// Returns true once the converter process has started and exited with code 0. Every exception is
        /// logged with the step it came from and turned into false.
        /// </summary>
        private bool HandleVideo()
        {
            bool result = false;
            try
            {
                // The converter is looked for next to the application, in its base directory.
                string mFfmpegPath = AppDomain.CurrentDomain.BaseDirectory + "ffmpeg.exe";
                ProcessStartInfo info = new ProcessStartInfo(mFfmpegPath);
                // Shell execution must be off for CreateNoWindow to take effect, which keeps a
                // console window from appearing.
                info.UseShellExecute = false;
                info.WindowStyle = ProcessWindowStyle.Hidden;
                info.CreateNoWindow = true;

                try
                {
                    Process p = new Process();
                    // -ar 16000 resamples the audio to 16 kHz and -vn drops the video stream. The
                    // relative paths resolve against the current working directory, which the
                    // child process inherits because WorkingDirectory is not set.
                    info.Arguments = "-i ./rec_1615970865608.mp4 -ar 16000 -vn ./rec_1615970865608.wav";
                    p.StartInfo = info;
                    try
                    {
                        p.Start();

                        // Polls every 100 ms until the process ends. This blocks only the worker
                        // thread, not the UI.
                        while (!p.HasExited)
                        {
                            Thread.Sleep(100);
                        }

                        // Reached whatever exit code ffmpeg returned, so true means the process
                        // ran to its end and reported success with exit code 0.
                        result = p.ExitCode == 0;
                    }
                    catch (Exception e)
                    {
                        CylanexConstants.showLog(string.Format("HandleVideo step2 Error:{0}", e.Message));
                        result = false;
                    }
                    finally
                    {
                        // Runs even when Start throws, so the process handle is released on every
                        // path.
                        p.Close();
                        p.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    CylanexConstants.showLog(string.Format("HandleVideo step1 Error:{0}", ex.Message));
                    result = false;
                }
                finally
                {

                }
                return result;
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog(string.Format("HandleVideo Error:{0}", ex.Message));
                return result;
            }
        }
    }
}
