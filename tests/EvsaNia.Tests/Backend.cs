using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Authentication;
using EvsaNia.domain;
using EvsaNia.SqliteHelpers;
using EvsaNia.SqliteHelpers.DataAccess;
using EvsaNia.Sockets;
using EvsaNia.user;
using WebSocketSharp;
using Xunit;

namespace EvsaNia.Tests
{
    /// <summary>The backend stand-in (stubs/Backend), started once on the port that App.config names.</summary>
    public sealed class Backend : IDisposable
    {
        public const int Port = 18480;
        public const string Url = "http://127.0.0.1:18480/";
        private readonly Process process;

        public Backend()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "stubs", "Backend"))) root = Path.GetDirectoryName(root);
            string dll = Path.Combine(root, "stubs", "Backend", "bin", "Debug", "net10.0", "Backend.dll");
            string accounts = Path.Combine(root, "tests", "EvsaNia.Tests", "accounts.json");
            var info = new ProcessStartInfo("dotnet", "\"" + dll + "\" " + Port + " \"" + accounts + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            process = Process.Start(info);
            // The stand-in makes the push host's certificate at start-up.
            System.Net.ServicePointManager.ServerCertificateValidationCallback = (s, c, chain, e) => true;
            string line;
            while ((line = process.StandardOutput.ReadLine()) != null && !line.StartsWith("ready")) { }
            new System.Threading.Thread(() => process.StandardOutput.ReadToEnd()) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            try { process.Kill(); } catch (InvalidOperationException) { }
        }

        /// <summary>An empty database, alice logged in through the login window's chain, and the current
        /// user and domain set as the home screen sets them at start.</summary>
        public static string LogIn(string account = "alice", string password = "alice-pass")
        {
            File.Delete(config.DataSourcePath);
            SQLiteHelperUtils.initDatabase();
            string userId;
            string error = LoginWindow.login(account, password, UserInfo.USER_LOGIN_STATUS_REMEMBER, out userId);
            Assert.Null(error);
            CylanexConfig.setCurrentUserId(userId);
            CylanexConfig.setDomainBean(DomainDAO.getDomainBean(userId));
            return userId;
        }

        /// <summary>Runs a window's own handler without showing the window (WPF can't run here), with the fields
        /// that its constructor would have set.</summary>
        public static void RunHandler(Type window, string handler, object[] args, params (string Field, object Value)[] fields)
        {
            const BindingFlags own = BindingFlags.NonPublic | BindingFlags.Instance;
            object target = FormatterServices.GetUninitializedObject(window);
            foreach (var field in fields) window.GetField(field.Field, own).SetValue(target, field.Value);
            window.GetMethod(handler, own).Invoke(target, args);
        }

        /// <summary>The logged-in account's push channel, opened as the home screen opens it (TLS 1.2).</summary>
        public static WebSocket Channel(BlockingCollection<string> frames)
        {
            var socket = new WebSocket(WebSocketsAPI.getChannelUrl());
            socket.SslConfiguration.EnabledSslProtocols = SslProtocols.Tls12;
            socket.OnMessage += (s, e) => frames.Add(e.Data);
            socket.Connect();
            Assert.True(socket.IsAlive);
            return socket;
        }

        /// <summary>The channel's next frames, each within 5 s.</summary>
        public static string[] Frames(BlockingCollection<string> frames, int count)
        {
            var taken = new string[count];
            for (int i = 0; i < count; i++) Assert.True(frames.TryTake(out taken[i], 5000));
            return taken;
        }

        /// <summary>The home screen's push worker on these frames, for the logged-in account. Once its queue is empty
        /// it waits on its wake-up event; with none set, that wait ends it.</summary>
        public static void PushWorker(params string[] frames)
        {
            var queue = new Queue<string>(frames);
            typeof(HomeScreen).GetField("autoResetEvent", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            var end = Assert.Throws<TargetInvocationException>(() => RunHandler(typeof(HomeScreen), "webSocketBackgroundWorker_DoWork",
                new object[] { null, null }, ("messageQueue", queue), ("webSocketBackgroundWorker", new BackgroundWorker { WorkerReportsProgress = true }),
                ("mUserId", CylanexConfig.getCurrentUserId())));
            Assert.IsType<NullReferenceException>(end.InnerException);
            Assert.Empty(queue);
        }
    }

    [CollectionDefinition("backend")]
    public class BackendCollection : ICollectionFixture<Backend> { }
}
