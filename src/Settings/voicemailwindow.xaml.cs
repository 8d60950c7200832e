/*
 * Loads the user's voicemail list from the REST API on a separate thread and binds it to the list
 * view. The list is filtered in a BackgroundWorker as the search text changes, and a selected
 * message is played after its file is fetched. mAllVoiceList holds the full list and is the source
 * for every search. mSearchWorker and mSearchStr let the completion handler drop results from
 * superseded or cleared searches. The MediaPlayer is kept in a field so playing another message,
 * or closing the window, closes the previous player.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using EvsaNia.http;
using System.ComponentModel;
using EvsaNia.Utils;
using Newtonsoft.Json;
using EvsaNia.Contacts;
using System.Windows.Input;


namespace EvsaNia.Settings
{
    /// <summary>
    /// One voicemail entry as shown in the list; caller is used both for search and for the contact
    /// lookup.
    /// </summary>
    class VoiceBean
    {
        public String duration { get; set; }
        public long id { get; set; }
        public bool mark_read { get; set; }
        public String caller { get; set; }
        public long org_id { get; set; }
        public String vm_file { get; set; }
        public String called { get; set; }
        public String cylanex_id { get; set; }
        public long user_id { get; set; }
        public String create_time { get; set; }
        public String Head_image { get; set; }
        public String display_name { get; set; }
        public String sort_key { get; set; }

    }

    public partial class VoiceMailWindow : Window
    {
        /// <summary>
        /// A single request from offset 0 with a page size of 1000 fetches up to the first 1000
        /// voicemails.
        /// </summary>
        private const int OFFSET = 0;
        private const int PAGECOUNT = 1000;

        private String mUserId;

        private List<VoiceBean> mAllVoiceList = new List<VoiceBean>();
        private List<VoiceBean> mSearchList = new List<VoiceBean>();

        public static Pages mPages;

        private const string TAG = "[CYLANEX]VoiceMail:";

        public VoiceMailWindow(String Userid)
        {
            InitializeComponent();
            mUserId = Userid;
            // The network call runs off the UI thread so the window opens at once; results are
            // applied through the Dispatcher.
            System.Threading.Thread mvoiceThread = new System.Threading.Thread(new System.Threading.ThreadStart(InitVoiceMailView));
            mvoiceThread.Start();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        public static void getPaging(Pages Paging)
        {

            mPages = Paging;
        }

        #region voicemail
        private void InitVoiceMailView()
        {
            try
            {
                // A null or empty result shows the empty view once the loading view is hidden.
                mAllVoiceList = SettingsAPI.getVoicemailList(CylanexConfig.getDomainBean().restapi, OFFSET, PAGECOUNT);

                //刷新界面
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.LoadingView.Visibility = Visibility.Hidden;
                    if (mAllVoiceList != null && mAllVoiceList.Count > 0)
                    {
                        this.VoicemailList.DataContext = mAllVoiceList;
                        this.VoicemailEmptyView.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        this.VoicemailEmptyView.Visibility = Visibility.Visible;
                    }
                }));
            }
            catch (System.Exception ex)
            {
                // Any failure still hides the loading view and shows the empty view, so the window
                // never stays in the loading state.
                CylanexConstants.showLog("InitVoiceMailView failed, ex : " + ex.Message.ToString());
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.LoadingView.Visibility = Visibility.Hidden;
                    this.VoicemailEmptyView.Visibility = Visibility.Visible;
                }));
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button current_button = sender as Button;
            string tag = current_button.Tag.ToString();
            if (tag == "button_close")
            {
                this.Close();
            }
            else if (tag == "button_min")
            {
                this.WindowState = WindowState.Minimized;
            }
        }

        private void MainWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        /// <summary>
        /// Clears the static reference in SettingsUI and closes the player so playback stops with
        /// the window.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            SettingsUI.mVoiceMailWindow = null;
            if (mMediaPlayer != null)
            {
                mMediaPlayer.Close();
                mMediaPlayer = null;
            }
        }


        /// <summary>
        /// search textbox 
        /// </summary>
        private void Voicemail_SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            CylanexConstants.showLog("[CYLANEX]VoiceMail:VoicemailSearchTextBox_TextChanged...");
            TextBox tb = sender as TextBox;
            // Non-empty text hides the placeholder label, shows the clear button and searches.
            // Empty text restores the placeholder from resources and shows the full list; the two
            // branches differ only in grid opacity.
            if (!String.IsNullOrEmpty(tb.Text))
            {
                this.VoicemailSearchLabel.Content = "";
                this.VoicemailSearchClear.Visibility = Visibility.Visible;
                Brush bush = new SolidColorBrush(Colors.Black);

                this.starttoSearch(tb.Text);
                this.VoicemailSearchGrid.Background = bush;
                this.VoicemailSearchGrid.Opacity = 0.5;
            }
            else
            {
                String s = this.FindResource("search") as string;
                this.VoicemailSearchLabel.Content = s;
                this.VoicemailSearchClear.Visibility = Visibility.Hidden;

                Brush bush = new SolidColorBrush(Colors.Black);
                this.starttoSearch("");
                this.VoicemailSearchGrid.Background = bush;
                this.VoicemailSearchGrid.Opacity = 0.3;
            }
        }


        private string mSearchStr;
        private BackgroundWorker mSearchWorker;
        private MediaPlayer mMediaPlayer;

        /// <summary>
        /// An empty search rebinds the full list directly with no worker. Otherwise any busy worker
        /// is asked to cancel and replaced, so only the newest worker's result is accepted in the
        /// completed handler.
        /// </summary>
        private void starttoSearch(string search)
        {
            CylanexConstants.showLog("[CYLANEX]VoiceMail:startToSearchVoicemail...search = " + search);
            mSearchStr = search;
            if (string.IsNullOrEmpty(mSearchStr))
            {
                if (mAllVoiceList != null && mAllVoiceList.Count > 0)
                {
                    this.VoicemailEmptyView.Visibility = Visibility.Hidden;
                }
                else
                {
                    this.VoicemailEmptyView.Visibility = Visibility.Visible;
                }
                this.VoicemailList.DataContext = mAllVoiceList != null ? mAllVoiceList : null;
            }
            else
            {
                if (mSearchWorker != null && mSearchWorker.IsBusy)
                {
                    mSearchWorker.CancelAsync();
                    mSearchWorker = null;
                }
                mSearchWorker = new BackgroundWorker();
                mSearchWorker.WorkerReportsProgress = false;
                mSearchWorker.WorkerSupportsCancellation = true;
                mSearchWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.VoicemailSearchWorker_RunWorkerCompleted);
                mSearchWorker.DoWork += new DoWorkEventHandler(this.VoicemailSearchWorker_DoWork);
                mSearchWorker.RunWorkerAsync(mSearchStr);
            }
        }

        /// <summary>
        /// Runs on the UI thread. Results are dropped when they come from a replaced worker, when
        /// the search was cancelled, or when the box was cleared meanwhile, so they cannot
        /// overwrite the full list.
        /// </summary>
        private void VoicemailSearchWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            CylanexConstants.showLog("[CYLANEX]VoiceMail:VoicemailSearchWorker_RunWorkerCompleted...");
            if (sender != mSearchWorker || e.Cancelled || string.IsNullOrEmpty(mSearchStr))
            {
                return;
            }
            if (e.Error != null)
            {
                CylanexConstants.showLog("[CYLANEX]VoiceMail:VoicemailSearchWorker failed, ex : " + e.Error.Message);
                return;
            }
            mSearchList = e.Result as List<VoiceBean>;
            this.VoicemailList.DataContext = mSearchList;
            if (mSearchList != null && mSearchList.Count > 0)
            {
                this.VoicemailEmptyView.Visibility = Visibility.Hidden;
            }
            else
            {
                this.VoicemailEmptyView.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// display_name and sort_key are compared in lower case, e.g. "ann" matches "Anna"; caller
        /// is matched as is. Cancellation is checked before each entry so a replaced search stops
        /// early.
        /// </summary>
        private void VoicemailSearchWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            CylanexConstants.showLog("[CYLANEX]VoiceMail:VoicemailSearchWorker_DoWork...");
            BackgroundWorker worker = sender as BackgroundWorker;
            string search = ((string)e.Argument).ToLower();
            List<VoiceBean> result = new List<VoiceBean>();

            foreach (VoiceBean mVoiceBean in mAllVoiceList)
            {
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }
                if (mVoiceBean == null)
                {
                    continue;
                }
                else if (mVoiceBean.display_name.ToLower().Contains(search)
                    || mVoiceBean.sort_key.ToLower().Contains(search)//name
                    || mVoiceBean.caller.Contains(search))
                {
                    result.Add(mVoiceBean);
                }

            }
            e.Result = result;
        }

        /// <summary>
        /// Setting Text raises TextChanged only if the text changes; the explicit call rebinds the
        /// full list in either case.
        /// </summary>
        private void Voicemail_SearchClear_Click(object sender, RoutedEventArgs e)
        {
            CylanexConstants.showLog("[CYLANEX]VoiceMail:VoicemailSearchClear_Click...");
            this.VoicemailSearchTextBox.Text = "";
            this.mSearchStr = "";
            this.starttoSearch("");
        }

        /// <summary>
        /// Finds the list item that holds the clicked button, looks up the company user by the
        /// message's caller within mUserId and opens that contact's info view if one is found.
        /// </summary>
        private void VoiceHeadImage_Click(object sender, RoutedEventArgs e)
        {
            CylanexConstants.showLog("[CYLANEX]VoiceMail:VoiceMailHeadImage_Click...");

            Object mObject = ((ListBoxItem)this.VoicemailList.ContainerFromElement((Button)sender)).Content;
            VoiceBean res = mObject as VoiceBean;
            if (res == null)
            {
                return;
            }
            String called = res.caller.ToString();
            CompanyUser mCompanyUser = ContactsDAO.getCompanyUserByUserId(mUserId, called);

            if (mCompanyUser != null)
            {
                CylanexConfig.showContactInfoView(mCompanyUser.contact_id);
            }
        }

        /// <summary>
        /// Fetches the voicemail file by id and name, then plays it only if it now exists locally.
        /// Any previous player is closed first, so this window plays one message at a time.
        /// </summary>
        private void Voice_Play_Click(object sender, RoutedEventArgs e) 
        {
            CylanexConstants.showLog("[CYLANEX]VoiceMail:Voice_Play_Click...");
            Object mObject = ((ListBoxItem)this.VoicemailList.ContainerFromElement((Button)sender)).Content;
            VoiceBean res = mObject as VoiceBean;
            if (res == null) return;

            long id = res.id;
            String vmfile = res.vm_file.ToString();
            SettingsAPI.getVoicemailFile(CylanexConfig.getDomainBean().restapi, id, vmfile);
            if (FileUtils.IsVoiceFileExist(vmfile))
            {
                if (mMediaPlayer != null)
                {
                    mMediaPlayer.Close();
                }
                mMediaPlayer = new MediaPlayer();
                mMediaPlayer.Open(new Uri(FileUtils.getVoiceFileUrl(vmfile), UriKind.Absolute));
                mMediaPlayer.Play();
            } 
        }
        #endregion
    }
}
