/*
 * Shows one recording in the list and plays it on demand. Clicking the toggle tells the listener
 * the zero-based index. It then plays a cached local copy, or first downloads an http or https
 * source on a BackgroundWorker and plays once that download completes without error. Playback runs
 * on a second BackgroundWorker that polls a MediaPlayer every half second. That worker sends state
 * codes through ReportProgress, which update the progress bar and label on the UI thread. The
 * workers share state with the click handler through mIsPlay, mIsPause, isPlaying and the static
 * RecordListWindow.mIsClosing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media;
using EvsaNia.http;
using EvsaNia.Utils;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Media;
using System.Threading;

namespace EvsaNia.AudioRecord
{
	public partial class RecordListItem : UserControl
	{
		/// <summary>
		/// number is the 1-based position shown in the label, and the listener later receives
		/// number - 1. The bean's fileurl is kept as filename, and both the cache lookup and the
		/// download path are built from it.
		/// </summary>
		public RecordListItem(RecordListWindow Recordlistwindow, RecordBean Recordbean, int number, OnClickRecord_PlayOrStopButtonListener listener) {
			this.InitializeComponent();
			mIsPlay = false;
			mIsPause = false;

			this.mOnClickRecord_PlayOrStopButtonListener = listener;
			this.mRecordListWindow = Recordlistwindow;
			
			this.insert_time = Recordbean.insert_time;
			this.uri = Recordbean.uri;
			this.filename = Recordbean.fileurl;
			this.filesize = Recordbean.filesize;
			this.duration = Recordbean.duration;
			
			this.mnumber = number;
			initView();
		}
		void initView(){
			insert_timeTextblock.Text = insert_time;
			lengthTextblock.Text = (this.FindResource("Record_Name") as String) + mnumber;
			fileNameTextblock.Text = filename;
			fileSizeTextblock.Text = filesize;
			durationTextblock.Text = duration;
		}
		
		public interface OnClickRecord_PlayOrStopButtonListener{
			void OnClickRecord_PlayOrStopButton(RecordListWindow Recordlistwindow,int index);
		}
		void PlayOrStopButton_Click(object sender, RoutedEventArgs e)
		{
			if (PlayOrStop.IsChecked == true) {
				if (mOnClickRecord_PlayOrStopButtonListener != null) {
					int recordindex = mnumber-1;
					mOnClickRecord_PlayOrStopButtonListener.OnClickRecord_PlayOrStopButton (mRecordListWindow, recordindex);
				}
				mIsPlay = true;
				// Skipped while paused. The play worker is still running, sees mIsPlay turn true
				// again and resumes the existing player, so no second download or player is
				// started.
				if (!string.IsNullOrEmpty (uri) && !mIsPause) {
					Uri uriResult = new Uri(uri); 
					// A cached file is played directly. Otherwise only http and https sources are
					// downloaded, and any other scheme shows the failure text.
					if (FileUtils.IsRecordfileExistByUrl (filename)) {
						CylanexConstants.showLog ("Recordfile Exist");
						lengthTextblock.Text = (this.FindResource ("Record_Playing") as String);
						StarttoPlay ();
					} else  if ("http".Equals(uriResult.Scheme , StringComparison.CurrentCultureIgnoreCase) || "https".Equals(uriResult.Scheme , StringComparison.CurrentCultureIgnoreCase)) {
						CylanexConstants.showLog ("DownLoad Recordfile http uri:" + uri);
						lengthTextblock.Text = (this.FindResource ("Record_Downloading") as String);
						StarttoDownLoad ();
					} else {
						  lengthTextblock.Text =  (this.FindResource ("Record_Play_Failed") as String);
					}
				}
			} else {
				 // The play worker reads this flag on each half-second pass, pauses the player and
				 // sets mIsPause.
				 mIsPlay = false;
			}
		}
		private void StarttoDownLoad()
		{
			// Completion goes to mDownloadBackgroudWorker_RunWorkerCompleted, which starts
			// playback only if DoWork did not throw.
			mDownloadBackgroudWorker = new BackgroundWorker();
			mDownloadBackgroudWorker.WorkerReportsProgress = false;
			mDownloadBackgroudWorker.WorkerSupportsCancellation = true;
			
			mDownloadBackgroudWorker.RunWorkerCompleted += mDownloadBackgroudWorker_RunWorkerCompleted;
			mDownloadBackgroudWorker.DoWork += mDownloadBackgroudWorker_DoWork;
			mDownloadBackgroudWorker.RunWorkerAsync();
		}

		/// <summary>
		/// Runs off the UI thread, so UI changes go through the Dispatcher. It copies the response
		/// body in 1024-byte chunks into the cache path built from filename, and FileMode.Create
		/// overwrites any earlier file there.
		/// </summary>
		void mDownloadBackgroudWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			try
			{
				HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(uri);
				using (HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse())
				using (Stream stream = webResponse.GetResponseStream())
				{
				String name = filename;
				String recordfileurl = FileUtils.getRecordfileUrl(name);
				
				using (Stream docStream = new FileStream(recordfileurl, FileMode.Create))
				{
					byte[] buff = new byte[1024];
					int len;
					while ((len = stream.Read(buff, 0, buff.Length)) > 0)
					{
						docStream.Write(buff, 0, len);
					}
				}
				stream.Close();
				}

			}
			catch (Exception ex)
			{
				CylanexConstants.showLog("mDownloadBackgroudWorker_DoWork failed, ex : " + ex.Message.ToString());

				this.Dispatcher.BeginInvoke((Action)(() => {
					PlayOrStop.IsChecked = false;
					lengthTextblock.Text =  (this.FindResource ("Record_DownLoad_Failed") as String);
				}));
				// Removes a partly written file so a later click does not find it cached and play
				// a truncated recording.
				String name = filename;
				String recordfileurl = FileUtils.getRecordfileUrl(name);
				if (FileUtils.IsRecordfileExistByUrl(name))
				{
					File.Delete(recordfileurl);
				}
				// Rethrowing sets e.Error in the completed handler, which then skips playback.
				throw;
			}
		}

		void mDownloadBackgroudWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Error == null){
				StarttoPlay();
				mDownloadBackgroudWorker.Dispose();
				mDownloadBackgroudWorker = null;
			}
		}

		void StarttoPlay(){
			mPlayBackgroudWorker = new BackgroundWorker();
			mPlayBackgroudWorker.WorkerReportsProgress = true;
			mPlayBackgroudWorker.WorkerSupportsCancellation = true;

			mPlayBackgroudWorker.ProgressChanged += mPlayBackgroudWorker_ProgressChanged;
			mPlayBackgroudWorker.RunWorkerCompleted += mPlayBackgroudWorker_RunWorkerCompleted;
			mPlayBackgroudWorker.DoWork += mPlayBackgroudWorker_DoWork;
			mPlayBackgroudWorker.RunWorkerAsync();
		}
		/// <summary>
		/// Stops playback from outside this item. The play loop sees the cleared flag within about
		/// half a second, reports PROGRESS_END and releases the player.
		/// </summary>
		public void stopPlayingMedia() {
			isPlaying = false;
		}
		private string insert_time = string.Empty;
		private string uri = string.Empty;
		private int mnumber = 0;

		private bool mIsPlay = false;
		private bool mIsPause = false;
		private int mIsFistnumber = 0;
		private string filename = string.Empty;
		private string filesize = string.Empty;
		private string duration = string.Empty;

		private bool isPlaying = false;

		public MediaPlayer mmMediaPlayer;
		private OnClickRecord_PlayOrStopButtonListener mOnClickRecord_PlayOrStopButtonListener;
		private RecordListWindow mRecordListWindow;

		private BackgroundWorker mDownloadBackgroudWorker;
		private BackgroundWorker mPlayBackgroudWorker;
		
		/// <summary>
		/// These are passed as the ProgressPercentage of ReportProgress, so they act as state codes
		/// rather than percentages. mPlayBackgroudWorker_ProgressChanged decodes them.
		/// </summary>
		private const int PROGRESS_INIT = 0;
		private const int PROGRESS_PLAYING = 1;
		private const int PROGRESS_END = 2;
		private const int PROGRESS_FAILED = 3;
		
		void mPlayBackgroudWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			try
			{
				String recordfileurl = FileUtils.getRecordfileUrl(filename);

				CylanexConstants.showLog("Start to play...filepath = " + recordfileurl);
				mmMediaPlayer = new MediaPlayer();
				mmMediaPlayer.Open(new System.Uri(recordfileurl, UriKind.Absolute));
				mmMediaPlayer.Play();
				isPlaying = true;

				// NaturalDuration stays unknown until the media has opened. It is polled at most
				// about 100 times with 50 ms sleeps, roughly five seconds.
				TimeSpan timespan = new TimeSpan(0, 0, 0, 0, 0);
				int waittingTimes = 0;
				while (!mmMediaPlayer.NaturalDuration.HasTimeSpan)
				{
					if (waittingTimes++ >= 100)
						break;
					Thread.Sleep(50);
					if (mmMediaPlayer.NaturalDuration.HasTimeSpan)
						timespan = mmMediaPlayer.NaturalDuration.TimeSpan;
				}

				// If no positive duration was captured while waiting, PROGRESS_FAILED unchecks the
				// toggle and shows the failure text.
				if (timespan.TotalMilliseconds <= 0)
				{
					mPlayBackgroudWorker.ReportProgress(PROGRESS_FAILED);
					Thread.Sleep(2000);
					return;
				}

				// The TimeSpan travels as UserState and sets the progress bar maximum in seconds.
				mPlayBackgroudWorker.ReportProgress(PROGRESS_INIT, timespan);
				while (true)
				{
					if (mmMediaPlayer != null)
					{
						// Checked before the pause logic, so a stop request or a closing window
						// ends playback even while paused.
						if (!isPlaying || RecordListWindow.mIsClosing)
						{
							mPlayBackgroudWorker.ReportProgress(PROGRESS_END, mmMediaPlayer.Position);
							mmMediaPlayer.Stop();
							mmMediaPlayer.Close();
							mmMediaPlayer = null;
							return;
						}
						else
						{
							// Pause and resume follow the toggle state held in mIsPlay. Pause or
							// Play is reapplied on every pass.
							if (!mIsPlay)
							{
								mIsPause = true;
								mmMediaPlayer.Pause();
							}
							else
							{
								mIsPause = false;
								mmMediaPlayer.Play();
							}
							Thread.Sleep(500);
							mPlayBackgroudWorker.ReportProgress(PROGRESS_PLAYING, mmMediaPlayer.Position);
						}
						// The end is detected by comparing Position with NaturalDuration after
						// each half-second poll, so it may be noticed up to about 500 ms late.
						if (mmMediaPlayer.Position >= mmMediaPlayer.NaturalDuration)
						{
							mPlayBackgroudWorker.ReportProgress(PROGRESS_END, mmMediaPlayer.Position);
							Thread.Sleep(1000);
							mmMediaPlayer.Stop();
							mmMediaPlayer.Close();
							mmMediaPlayer = null;
							return;
						}
					}
				}
			}
			catch (Exception ex)
			{
				CylanexConstants.showLog("mPlayBackgroudWorker_DoWork failed, ex : " + ex.Message.ToString());

				this.Dispatcher.BeginInvoke((Action)(() => {
					PlayOrStop.IsChecked = false;
					lengthTextblock.Text =  (this.FindResource ("Record_Play_Failed") as String);;
				}));
			}
		}
		
		/// <summary>
		/// Runs on the UI thread through BackgroundWorker, so controls can be set directly.
		/// UserState is a TimeSpan for INIT and PLAYING and is not read for END or FAILED.
		/// </summary>
		void mPlayBackgroudWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
		    string Record_length = this.FindResource ("Record_length") as String;
		    switch (e.ProgressPercentage)
		    {
		        case PROGRESS_INIT:
		            TimeSpan ts = (TimeSpan)e.UserState;
		            double timeSecond = ts.TotalSeconds;
		            lengthProgressbar.Maximum = timeSecond;
		            // The label drops the fraction but the bar does not. A 95.7-second recording
		            // shows Record_length followed by 00:01:35, while the bar maximum stays 95.7.
		            var time = TimeSpan.FromSeconds((int)ts.TotalSeconds);
		            lengthTextblock.Text = Record_length + time.ToString();
		
		            break;
		        case PROGRESS_PLAYING:
		            TimeSpan mediaTime = (TimeSpan)e.UserState;
		            double current = mediaTime.TotalSeconds;
		            lengthProgressbar.Value = current;
		            break;
		        case PROGRESS_END:
		            lengthProgressbar.Value = lengthProgressbar.Maximum;
		            PlayOrStop.IsChecked = false;
		            break;
		        case PROGRESS_FAILED:
		            lengthTextblock.Text = this.FindResource ("Record_Play_Failed") as String;
		            PlayOrStop.IsChecked = false;
		            break;
		    }
		}		
		/// <summary>
		/// Clears the play worker so a later StarttoPlay creates a fresh one. Failures here are
		/// only logged.
		/// </summary>
		void mPlayBackgroudWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			try{
				mPlayBackgroudWorker.Dispose();
				mPlayBackgroudWorker = null;
			}catch (Exception ex)
			{
				CylanexConstants.showLog("mPlayBackgroudWorker_RunWorkerCompleted failed, ex : " + ex.Message.ToString());
			}
		}
	}
}
