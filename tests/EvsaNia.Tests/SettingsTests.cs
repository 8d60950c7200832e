using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Aliyun.OSS;
using Aliyun.OSS.Common;
using EvsaNia.domain;
using EvsaNia.Settings;
using EvsaNia.Utils;
using Xunit;

namespace EvsaNia.Tests
{
    [Collection("backend")]
    public class SettingsTests
    {
        private static string logIn(out DomainBean domain)
        {
            string userId = Backend.LogIn();
            domain = DomainDAO.getDomainBean(userId);
            return userId;
        }

        private static bool upload(DomainBean domain, string folder, string name, string text)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, text);
            return SettingsAPI.UploadDocument(domain.new_php_restapi, folder, name, path);
        }

        // The documents window: upload into each folder, reload the lists (as after each upload), download one.
        [Fact]
        public void UploadedDocumentsAreListedAndDownloaded()
        {
            DomainBean domain;
            string alice = logIn(out domain);
            Assert.True(upload(domain, "user", "plan.txt", "the plan"));
            Assert.True(upload(domain, "org", "rules.txt", "the rules"));
            Assert.True(upload(domain, "group", "team.txt", "the team"));

            SettingsAPI.getDocumentList(domain.php_restapi, alice);
            SettingsAPI.getDocumentList(domain.php_restapi, alice);

            DocumentBean plan = SettingsAPI.userDocumentList.Single();
            Assert.Equal("plan.txt", plan.file_name);
            Assert.Equal(long.Parse(alice), plan.user_id);
            Assert.Equal("rules.txt", SettingsAPI.orgDocumentList.Single().file_name);
            Assert.Equal(new[] { "team.txt", "Sales" }, SettingsAPI.groupsDocumentList.Select(d => new[] { d.file_name, d.group_name }).Single());
            var progress = new List<string>();
            plan.PropertyChanged += (s, e) => progress.Add(plan.downloadprecent);
            Assert.True(SettingsAPI.DownloadDocument(2, 0, domain.new_php_restapi, plan.file_path, plan.file_name));
            Assert.Equal(new[] { "100%" }, progress);
            Assert.Equal("the plan", File.ReadAllText(FileUtils.getDocumentUrl(plan.file_name)));
            Assert.False(SettingsAPI.DownloadDocument(2, 0, domain.new_php_restapi, plan.file_path, "../plan.txt"));
        }

        // The home screen's update check reads the release from the fixed update host.
        [Fact]
        public void VersionCheckReadsTheReleaseFromTheUpdateHost()
        {
            AppVersionBean release = SettingsAPI.getAppVersion();

            Assert.Equal("9.1.0", release.app_version);
            Assert.EndsWith("/download/setup-9.1.0.exe", release.download_url);

            // The update window's download worker fetches the installer and reports it finished, ready to be moved and started.
            var worker = new BackgroundWorker { WorkerReportsProgress = true };
            var finished = new TaskCompletionSource<ReplacePath>();
            worker.ProgressChanged += (s, e) => { if (e.ProgressPercentage == 3) finished.TrySetResult((ReplacePath)e.UserState); };
            File.Delete(FileUtils.getVersionFilePath("setup-9.1.0.exe"));
            Backend.RunHandler(typeof(VersionUpdateWindow), "MDownloadBackgroundWorker_DoWork", new object[] { null, null },
                ("mAppVersionBean", release), ("mDownloadBackgroundWorker", worker));
            Assert.True(finished.Task.Wait(5000));
            Assert.Equal(FileUtils.getVersionFilePath("setup-9.1.0.exe"), finished.Task.Result.destPath);
            Assert.Equal("EvsaNia 9.1.0 installer", File.ReadAllText(finished.Task.Result.sourcePath));
        }

        // The alarm video window: list, mark handled, fetch the clip from the object store with the issued keys.
        [Fact]
        public void AlarmVideoIsHandledAndFetchedFromTheObjectStore()
        {
            DomainBean domain;
            logIn(out domain);
            string server = domain.new_php_restapi;

            AlarmVideoBean video = SettingsAPI.getalarmvideo(server, 20).Single();
            Assert.Equal(new[] { "gate-0800.mp4", "Gate 1", "north gate", "01:15" }, new[] { video.name, video.address, video.note, video.duration });
            SettingsAPI.handleAlarmInfo(server, video.upload_uuid, !video.is_handled);
            Assert.NotEqual(video.is_handled, SettingsAPI.getalarmvideo(server, 20).Single().is_handled);
            SettingsAPI.handleAlarmInfo(server, video.upload_uuid, video.is_handled);

            Aliyun_OssAuthBean auth = SettingsAPI.getOssAuth(server);
            OssObject clip = new OssClient(auth.endpoint, auth.accessKeyId, auth.accessKeySecret).GetObject(new GetObjectRequest(auth.bucketName, video.upload_uuid));
            Assert.Equal("gate camera clip", new StreamReader(clip.Content).ReadToEnd());
            Assert.Throws<OssException>(() => new OssClient(auth.endpoint, auth.accessKeyId, "wrong").GetObject(new GetObjectRequest(auth.bucketName, video.upload_uuid)));
        }

        [Fact]
        public void AlarmDevicesComeFromTheMonitorBoxes()
        {
            DomainBean domain;
            logIn(out domain);

            ObservableCollection<AlarmNumberBean> boxes = SettingsAPI.getAlarmDeviceInfoByJson(domain.new_php_restapi);

            AlarmNumberBean gate = boxes.Single();
            Assert.Equal(new[] { "7881000101", "Gate 1", "22.50" }, new[] { gate.cylanex_id, gate.name, gate.latitude });
            Assert.Equal(new[] { 1, 1 }, new[] { gate.alarm_status, gate.is_login });
        }

        [Fact]
        public void RemoteDevicesAreListed()
        {
            DomainBean domain;
            logIn(out domain);

            Assert.Equal(new[] { "7881000101", "7881000102" },
                SettingsAPI.getRemoteControlAccount(domain.new_php_restapi).Select(d => d.cylanex_id));
        }

        // Help / about opens the footer's website.
        [Fact]
        public void FooterNamesTheWebsite()
        {
            DomainBean domain;
            logIn(out domain);

            AppFooterInfo footer = SettingsAPI.getFooterInfo(domain.new_php_restapi);

            Assert.Equal(new[] { "https://www.example.com/", "help@example.com" }, new[] { footer.website, footer.email });
        }
    }
}
