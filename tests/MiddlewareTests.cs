/*
 * Checks the middleware layer the way a game uses it: advert provider choice, analytics test
 * groups, in-app purchases, content caching and download, the social session and its requests,
 * message dispatch, and notifications. Each test starts from Scene.Fresh, calls the static APIs
 * directly and reads the log text in Scene.Output, so assertions match exact logged call strings.
 * Tests that need a network use TestServer and pump Update methods through PollUntil until a state
 * is reached. Static delegates and flags that a test changes are reset in finally blocks, so later
 * tests in the same process start clean.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

public class MiddlewareTests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so this constructor gives every test a fresh
    /// scene and an empty log.
    /// </summary>
    public MiddlewareTests() { Scene.Fresh(); }

    /// <summary>
    /// Reads the whole log so far; assertions search it for the exact call strings the middleware
    /// writes.
    /// </summary>
    static string Output => Scene.Output.ToString();

    [Fact]
    public void RemoteAdvertWeightsOverrideTheConfigAndAreKept()
    {
        using var server = new TestServer();
        // The remote file reverses the local weights, one line per provider with its name then its
        // weight.
        server.Files["/ads.txt"] = Encoding.UTF8.GetBytes("revmob 1\nchartboost 0\n");
        // The local config gives all the weight to one provider and points mw_adsconfig_url at the
        // test server; mw_appid is expected to come back as a query parameter of the fetch.
        Middleware.Init(Priralin.ConfigFileParser.ParseString(
            "chartboost_weight 1\nrevmob_weight 0\nmw_appid game7\nmw_adsconfig_url " + server.Url + "/ads.txt"), AppStore.GooglePlay);
        // Before the remote file arrives, the config weights decide, so the provider with weight 1
        // shows the advert.
        Adverts.ShowFullscreen("Start");
        Assert.Contains("ChartBoost.ShowAdvert(\"Start\")", Output);

        // Adverts.Update is pumped until the fetched weights land in PlayerPrefs under keys with
        // the mw_ prefix.
        TestServer.PollUntil(() => PlayerPrefs.HasKey("mw_revmob_weight"), Adverts.Update);
        // One more Update after the weights are stored; Requests.Single then requires that the
        // weights file was fetched exactly once.
        Adverts.Update();
        Assert.Contains("appid=game7", server.Requests.Single());
        Assert.Equal(1f, PlayerPrefs.GetFloat("mw_revmob_weight"));
        Assert.Equal(0f, PlayerPrefs.GetFloat("mw_chartboost_weight"));
        // With the stored weights now reversed, interstitials go to the other provider.
        Adverts.ShowInterstitial("Retry");
        Assert.Contains("RevMob.ShowPopup()", Output);
        // More-apps calls are expected to stay with the first provider whatever the weights are.
        Adverts.ShowMoreApps();
        Adverts.CacheMoreApps();
        Assert.Contains("ChartBoost.ShowMoreApps()", Output);
        Assert.Contains("ChartBoost.CacheMoreApps()", Output);
    }

    [Fact]
    public void AdvertProvidersAreChosenByRelativeWeight()
    {
        // The config sets only free_version; the weights are then set in code at a ratio of 3 to
        // 1.
        Middleware.Init(Priralin.ConfigFileParser.ParseString("free_version 1"), AppStore.GooglePlay);
        Adverts.SetProviderWeight(Adverts.Provider.ChartBoost, 3);
        Adverts.SetProviderWeight(Adverts.Provider.Revmob, 1);
        // A fixed seed makes the 400 draws repeatable. At 3:1 about 300 should go to the first
        // provider, and the range 260..340 allows for spread.
        UnityEngine.Random.InitState(7);
        for (int i = 0; i < 400; i++) Adverts.ShowFullscreen("x");
        int chartboost = Output.Split('\n').Count(l => l.StartsWith("ChartBoost.ShowAdvert"));
        Assert.InRange(chartboost, 260, 340);
        // Every show goes to exactly one provider, so the rest of the 400 must be the other
        // provider's fullscreen calls.
        Assert.Equal(400 - chartboost, Output.Split('\n').Count(l => l.StartsWith("RevMob.ShowFullscreen")));
        Adverts.SetProviderWeight(Adverts.Provider.Revmob, 0.5f);
    }

    [Fact]
    public void AnalyticsAddsTheTestGroupKeepsTheUserAndShutsDown()
    {
        var abTest = Priralin.ConfigFileParser.ParseString("ab_test_enable true");
        // With ab_test_enable true, Init picks a group and a user id and logs the id.
        Analytics.Init(abTest, AppStore.GooglePlay);
        string group = Analytics.GetTestGroup();
        string user = Analytics.GetUserId();
        // The group is a suffix, _A or _B, that is appended to logged event names.
        Assert.Contains(group, new[] { "_A", "_B" });
        Assert.Contains("Analytics.SetUserId(" + user + ")", Output);
        Analytics.LogEvent("Level");
        Assert.Contains("Analytics.LogEvent(Level" + group + ")", Output);

        // A second Init with the same setting must keep both the group and the user id rather than
        // draw new ones.
        Analytics.Init(abTest, AppStore.GooglePlay);
        Assert.Equal(group, Analytics.GetTestGroup());
        Assert.Equal(user, Analytics.GetUserId());

        // Turning the test off gives an empty group, so event names are logged unchanged.
        Analytics.Init(Priralin.ConfigFileParser.ParseString("ab_test_enable false"), AppStore.GooglePlay);
        Assert.Equal("", Analytics.GetTestGroup());
        Analytics.LogEvent("Plain");
        Assert.Contains("Analytics.LogEvent(Plain)", Output);
        // Middleware.Shutdown is expected to reach analytics, which logs its own shutdown.
        Middleware.Shutdown();
        Assert.Contains("Analytics.Shutdown()", Output);
    }

    [Fact]
    public void PurchasesAreGrantedNewestFirstAndKept()
    {
        var store = InAppPurchaseManager.Get();
        // On this platform Get returns the Unity player store.
        Assert.IsType<InAppPurchaseManager_UnityPlayer>(store);
        store.InitWithItems(new[] { new InAppPurchaseItemData("gem", "Gem", "A gem", "0.99", "USD"), new InAppPurchaseItemData("coin", "Coin", "", "0.10", "USD") });
        // Items are not available right after InitWithItems; they appear only once the scene has
        // run, here through Scene.Run.
        Assert.Equal(0, store.GetAvailableItemCount());
        Scene.Run("15.1 quit");
        Assert.Equal(2, store.GetAvailableItemCount());
        Assert.Equal("Coin", store.GetAvailableItemData("coin").title);
        // Lookup is by product id, and an unknown id gives null instead of throwing.
        Assert.Null(store.GetAvailableItemData("none"));

        // Two requests are queued: gem first, then coin.
        store.RequestPurchase("gem");
        store.RequestPurchase("coin");
        Assert.Equal(2, store.CountPendingTransactions());
        // Nothing completes within 295 updates. By 305 the later coin request has been granted and
        // gem has not, so the newest pending purchase is served first.
        for (int i = 0; i < 295; i++) store.Update();
        Assert.Equal(2, store.CountPendingTransactions());
        for (int i = 0; i < 10; i++) store.Update();
        Assert.Equal(1, store.GetPurchasedQuantity("coin"));
        Assert.Equal(0, store.GetPurchasedQuantity("gem"));
        // About 250 more updates grant the gem and empty the queue.
        for (int i = 0; i < 245; i++) store.Update();
        Assert.Equal(1, store.GetPurchasedQuantity("gem"));
        Assert.Equal(0, store.CountPendingTransactions());

        // A repeat purchase of the same id adds to its quantity: coin 2, gem 1, total 3.
        store.RequestPurchase("coin");
        for (int i = 0; i < 305; i++) store.Update();
        Assert.Equal(2, store.GetPurchasedQuantity("coin"));
        Assert.Equal(3, store.GetTotalNumberOfPurchasedItems());
        // The count is expected in PlayerPrefs as id;count, here coin;2, so purchases persist
        // beyond the current run.
        Assert.Equal("coin;2", PlayerPrefs.GetString("_____fgciap_0"));
    }

    [Fact]
    public void ContentIsCachedInPlayerPrefsAndFallsBackToResources()
    {
        var texture = new Texture2D(3, 2);
        // A texture saved as img/a.png with revision 4 is loaded back by the path without its
        // extension and keeps its 3x2 size.
        Assert.True(Content.SaveTexture(texture, "img/a.png", 4));
        Assert.Equal(4, Content.GetLocalFileRevision("img/a.png"));
        var loaded = Content.LoadTexture("img/a");
        Assert.Equal((3, 2), (loaded.width, loaded.height));
        Assert.True(Content.SaveText("hi", "texts/b.txt", 2));
        Assert.Equal("hi", Content.LoadText("texts/b"));
        // Loading with the extension included is expected to return null; only the path without
        // the extension finds the file.
        Assert.Null(Content.LoadText("texts/b.txt"));
        // A file that was never saved reports revision 0.
        Assert.Equal(0, Content.GetLocalFileRevision("texts/c.txt"));
        // Paths missing from the cache fall back to bundled resources, here the game config text
        // and the 512-wide controls texture.
        Assert.StartsWith("$ Game settings", Content.LoadText("Specific/Config"));
        Assert.Equal(512, Content.LoadTexture("UISystem/Textures/controls").width);
        // Null text is refused and SaveText returns false.
        Assert.False(Content.SaveText(null, "x", 1));
    }

    /// <summary>
    /// Polls until the loader is done. Callers that expect Failed use this same wait, so Failed
    /// must sort at or after Complete in State, or the wait would time out.
    /// </summary>
    static ContentLoader Load(string url)
    {
        var loader = new ContentLoader(url);
        TestServer.PollUntil(() => loader.GetState() >= ContentLoader.State.Complete, loader.Update);
        return loader;
    }

    [Fact]
    public void ContentLoaderDownloadsChangedFilesAndSkipsBadEntries()
    {
        using var server = new TestServer();
        // The manifest lists four entries: a changed text file, a path that climbs out with .., a
        // PNG, and a type that has no handler.
        server.Files["/data.json"] = Encoding.UTF8.GetBytes(@"[
            {""path"":""texts/a.txt"",""revision"":2,""type"":""txt""},
            {""path"":""../evil.txt"",""revision"":1,""type"":""txt""},
            {""path"":""img/b.png"",""revision"":1,""type"":""png""},
            {""path"":""x.bin"",""revision"":1,""type"":""bin""}]");
        server.Files["/texts/a.txt"] = Encoding.UTF8.GetBytes("hello");
        server.Files["/img/b.png"] = new Texture2D(5, 4).EncodeToPNG();
        server.Files["/x.bin"] = new byte[] { 1 };

        var loader = new ContentLoader(server.Url);
        // Progress is 0 before any Update.
        Assert.Equal(0f, loader.GetProgress());
        float seen = 0;
        // Records the highest progress seen while local content is still updating. With four
        // entries, the asserted 0.75 matches three entries counted before the state moves on, and
        // progress is 1 once the load is complete.
        TestServer.PollUntil(() => loader.GetState() >= ContentLoader.State.Complete, () =>
        {
            loader.Update();
            if (loader.GetState() == ContentLoader.State.UpdatingLocalContent) seen = Math.Max(seen, loader.GetProgress());
        });
        Assert.Equal(ContentLoader.State.Complete, loader.GetState());
        Assert.Equal(0.75f, seen);
        Assert.Equal(1f, loader.GetProgress());
        Assert.Equal("hello", Content.LoadText("texts/a"));
        Assert.Equal(2, Content.GetLocalFileRevision("texts/a.txt"));
        Assert.Equal(5, Content.LoadTexture("img/b").width);
        // The .. path is rejected before any request and logged, and the unhandled type is logged;
        // neither stops the other entries from loading.
        Assert.DoesNotContain(server.Requests, r => r.Contains("evil"));
        Assert.Contains("Invalid file path: ../evil.txt", Output);
        Assert.Contains("Unhandled file type: bin", Output);

        // Up-to-date files are not fetched again.
        Assert.Equal(ContentLoader.State.Complete, Load(server.Url).GetState());
        // The second run finds revision 2 already cached, so across both runs the text file is
        // requested exactly once.
        Assert.Single(server.Requests, r => r == "/texts/a.txt");
    }

    [Fact]
    public void ContentLoaderFailsWithoutServerOrFile()
    {
        // FreePort returns a port that nothing listens on, so the manifest request cannot connect.
        var none = Load("http://127.0.0.1:" + TestServer.FreePort());
        Assert.Equal(ContentLoader.State.Failed, none.GetState());
        Assert.Equal(ContentLoader.ErrorType.Error_CantConnectToServer, none.GetErrorType());

        using var server = new TestServer();
        // The manifest names a file the server does not have; the 404 fails the load with the same
        // message as an unreachable server.
        server.Files["/data.json"] = Encoding.UTF8.GetBytes(@"[{""path"":""gone.txt"",""revision"":1,""type"":""txt""}]");
        var missing = Load(server.Url);
        Assert.Equal(ContentLoader.State.Failed, missing.GetState());
        Assert.Equal("Cannot connect to server", missing.GetErrorMessage());

        server.Files["/data.json"] = Encoding.UTF8.GetBytes("[]");
        // An empty manifest is expected to give Error_Generic.
        Assert.Equal(ContentLoader.ErrorType.Error_Generic, Load(server.Url).GetErrorType());
        // An empty URL leaves a new loader in NotStarted.
        Assert.Equal(ContentLoader.State.NotStarted, new ContentLoader("").GetState());
    }

    [Fact]
    public void FacebookSessionsAreRememberedAndRequestsReportNewFriends()
    {
        // Closes any session left over from an earlier test, so the starting state is known.
        Priralin.Facebook.CloseSession();
        // Opening without arguments leaves the session closed; the later call with email and true
        // opens it.
        Priralin.Facebook.OpenActiveSessionWithReadPermissions();
        Assert.False(Priralin.Facebook.IsSessionOpen());
        // With the session closed, SendRequest only logs that nothing was done.
        Priralin.Facebook.SendRequest("Play");
        Assert.Contains("(session is closed, nothing done)", Output);
        Priralin.Facebook.OpenActiveSessionWithReadPermissions("email", true);
        Assert.True(Priralin.Facebook.IsSessionOpen());
        // A new editor plugin instance, opened with no permissions and false, still reports the
        // session as open, so an opened session is remembered beyond one instance.
        var nextRun = new FacebookPlugin_Editor();
        nextRun.OpenActiveSessionWithReadPermissions(null, false);
        Assert.True(nextRun.IsSessionOpen());

        string url = null;
        string[] friends = null;
        // The delegates are static, so they are cleared in finally to keep them from firing during
        // other tests.
        Priralin.Facebook.dialogCompleteWithUrlDelegate = u => url = u;
        Priralin.Facebook.newFriendsRecommendedDelegate = f => friends = f;
        try
        {
            // With the session open, the request is queued as a message. Messaging.Update delivers
            // it, which empties the queue and calls both delegates with a success URL and the
            // friends found.
            Priralin.Facebook.SendRequest("Play");
            Assert.True(Messaging.plugin.HasPendingMessages());
            Messaging.Update();
            Assert.False(Messaging.plugin.HasPendingMessages());
            Assert.StartsWith("fbconnect://success", url);
            Assert.NotNull(friends);
        }
        finally
        {
            Priralin.Facebook.dialogCompleteWithUrlDelegate = null;
            Priralin.Facebook.newFriendsRecommendedDelegate = null;
        }
    }

    [Fact]
    public void RecommendedFriendsAreStoredOnce()
    {
        string[] friends = null;
        Priralin.Facebook.newFriendsRecommendedDelegate = f => friends = f;
        try
        {
            // to%5B0%5D is the URL-encoded form of to[0]; ids 11 and 12 are both new.
            Priralin.Facebook.DialogCompleteWithUrl("fbconnect://success?request=1&to%5B0%5D=11&to%5B1%5D=12");
            Assert.Equal(new[] { "11", "12" }, friends);
            // Id 12 was already recommended, so only 13 is reported.
            Priralin.Facebook.DialogCompleteWithUrl("fbconnect://success?request=1&to%5B0%5D=12&to%5B1%5D=13");
            Assert.Equal(new[] { "13" }, friends);
            // A success URL with no ids reports an empty array, not null.
            Priralin.Facebook.DialogCompleteWithUrl("fbconnect://success");
            Assert.Empty(friends);
        }
        finally { Priralin.Facebook.newFriendsRecommendedDelegate = null; }
        // Each new id is stored once under an indexed key: 11 at index 0, 12 at 1 and 13 at 2.
        // Nothing is stored at index 3, because the repeated 12 added no entry.
        Assert.Equal("13", PlayerPrefs.GetString("FGC_Facebook_Recommended_Friend_2"));
        Assert.False(PlayerPrefs.HasKey("FGC_Facebook_Recommended_Friend_3"));
    }

    [Fact]
    public void MessagingDropsBadMethodNamesAndDeliversTheRest()
    {
        string url = null;
        Priralin.Facebook.dialogCompleteWithUrlDelegate = u => url = u;
        // Messages name their target as Type.Method; the editor plugin lets the test queue them
        // directly.
        var plugin = (MessagingPlugin_Editor)Messaging.plugin;
        // Bad names are expected to be logged and skipped: a name with no period, an unknown type
        // (the part before the last period), and a known type without that method.
        plugin.AddMessage("NoPeriod", "x");
        plugin.AddMessage("No.Such.Type.Handle", "x");
        plugin.AddMessage("Priralin.Facebook.Missing", "x");
        plugin.AddMessage("Priralin.Facebook.DialogCompleteWithUrl", "fbconnect://success");
        // An empty method name is not among the asserted errors; it only has to leave the queue
        // like the other messages.
        plugin.AddMessage("", "dropped");
        // One Update drains the whole queue, and the valid message still reaches its delegate
        // after the bad ones.
        try { Messaging.Update(); }
        finally { Priralin.Facebook.dialogCompleteWithUrlDelegate = null; }
        Assert.Contains("Error: Invalid method: NoPeriod", Output);
        Assert.Contains("Error: Invalid type: No.Such.Type", Output);
        Assert.Contains("Error: Invalid method: Priralin.Facebook.Missing", Output);
        Assert.Equal("fbconnect://success", url);
        Assert.False(plugin.HasPendingMessages());
    }

    [Fact]
    public void NotificationsAndMusicQueriesOnThisPlatformOnlyLog()
    {
        // On this platform, scheduling reports success, cancels report 0 removed and no music is
        // playing; each call only writes a log line.
        Assert.True(LocalNotifications.Schedule(new DateTime(2027, 1, 2, 3, 4, 5), "Hi", 7));
        Assert.Equal(0, LocalNotifications.CancelAll());
        Assert.Equal(0, LocalNotifications.CancelNotificationsWithId(7));
        Assert.False(PlatformSpecificUtils.IsMusicPlaying());
        // The schedule line is checked in two parts, leaving out how the date is printed.
        Assert.Contains("LocalNotifications.Schedule(", Output);
        Assert.Contains("Hi, 7)", Output);
        Assert.Contains("LocalNotifications.CancelAll()", Output);
        Assert.Contains("LocalNotifications.CancelNotificationsWithId(7)", Output);
        // With Middleware.logging off, the second CancelAll writes nothing, so exactly one such
        // line remains. Logging is turned back on in finally for later tests.
        Middleware.logging = false;
        try { LocalNotifications.CancelAll(); }
        finally { Middleware.logging = true; }
        Assert.Single(Output.Split('\n'), l => l == "LocalNotifications.CancelAll()");
    }
}
