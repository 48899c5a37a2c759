/*
 * Drives the seven content screens end to end: it builds and starts the scene with Load, sends
 * text commands with Run and reads texts and child lists back by path. Feed requests are
 * redirected to local JSON stubs, and PlayerPrefs go to a fresh temporary file for each test.
 * Expected values are looked up in the same stub files through the Feed table. Standard error is
 * captured, so tests can require that nothing was logged or that a fetch failure was.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using LitJson;
using OracleMain;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The seven screens, through the host's scene and commands, on the stubs/npoint feeds with a
/// PlayerPrefs file of the test's own.
/// </summary>
public class ScreenTests : IDisposable
{
    static readonly string Repo = FindRepo(AppContext.BaseDirectory);
    /// <summary>
    /// One host mapping, a URL prefix then '=' then a file URL, so each bin id resolves to the stub
    /// file of that name; tests put more specific mappings ahead of it, separated by ';'.
    /// </summary>
    static readonly string Feeds = "https://api.npoint.io=file://" + Repo + "/stubs/npoint";
    // screen: bin id, entries, title, description and URL keys
    static readonly Dictionary<string, string[]> Feed = new Dictionary<string, string[]>
    {
        ["Anime"] = new[] { "9d1820fa1ac3ca1dd252", "anime", "anime_title", "anime_description", "anime_url" },
        ["Apps"] = new[] { "7b8a74363acd694ecac1", "trending_apps", "app_name", "app_description", "app_url" },
        ["Blog"] = new[] { "f0313afa3223d87afb7f", "blog_posts", "blog_title", "category", "blog_pdf" },
        ["Books"] = new[] { "feaf73557f64839b2fb4", "ebooks", "book_title", "book_description", "book_url" },
        ["Movies"] = new[] { "19012a12050383b77ca7", "new_movies", "movie_title", "movies_description", "movies_url" },
        ["News"] = new[] { "b39dfbed43a4e1dab29e", "world_news", "news_title", "news_description", "news_url" },
        ["Products"] = new[] { "7dfc5cf1bcf39cc24fca", "todays_deals", "product_name", "product_description", "product_url" },
    };
    /// <summary>
    /// GetTempFileName creates the file, so the constructor deletes it and each test starts with no
    /// saved favourites; the path stays fixed within a test, so a later Load sees what an earlier
    /// one saved.
    /// </summary>
    readonly string prefs = Path.GetTempFileName();
    readonly StringWriter errors = new StringWriter();
    readonly TextWriter standardError = Console.Error;

    public ScreenTests()
    {
        File.Delete(prefs);
        Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", prefs);
        Console.SetError(errors);
    }

    public void Dispose()
    {
        Console.SetError(standardError);
        File.Delete(prefs);
    }

    /// <summary>
    /// Walks up from the build output folder until one holds stubs/npoint; the trailing slash is
    /// trimmed first because GetDirectoryName of a path ending in '/' gives back that same folder.
    /// </summary>
    static string FindRepo(string folder)
    {
        return Directory.Exists(Path.Combine(folder, "stubs", "npoint")) ? folder : FindRepo(Path.GetDirectoryName(folder.TrimEnd('/')));
    }

    static List<GameObject> Load(string hosts)
    {
        // Set before Build so the mappings apply to this scene's fetches; a second Load in a test
        // rebuilds the scene, which acts as a restart over the same PlayerPrefs file.
        Environment.SetEnvironmentVariable("UNITY_WEB_HOSTS", hosts);
        List<GameObject> roots = Scene.Build();
        Scene.Start(roots);
        return roots;
    }

    // runs the commands and gives what they printed
    static string Run(List<GameObject> roots, params string[] commands)
    {
        TextWriter standardOutput = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        // Commands go one per line, so the clicks run in the order given.
        Scene.Run(roots, new StringReader(string.Join("\n", commands)));
        Console.SetOut(standardOutput);
        return output.ToString().Trim();
    }

    static JsonData Entries(string screen)
    {
        // Stub files are named by bin id with no extension; the result is the array under the
        // screen's entries key.
        return JsonMapper.ToObject(File.ReadAllText(Path.Combine(Repo, "stubs", "npoint", Feed[screen][0])))[Feed[screen][1]];
    }

    static JsonData Entry(string screen, string title)
    {
        JsonData entries = Entries(screen);
        // Single makes a missing or repeated title fail the test rather than match the wrong
        // entry.
        return Enumerable.Range(0, entries.Count).Select(i => entries[i]).Single(entry => entry[Feed[screen][2]].ToString() == title);
    }

    static string Text(List<GameObject> roots, string path)
    {
        return Scene.Find(roots, path).GetComponent<Text>().text;
    }

    static GameObject[] Tiles(List<GameObject> roots, string grid)
    {
        Transform parent = Scene.Find(roots, grid).transform;
        return Enumerable.Range(0, parent.childCount).Select(i => parent.GetChild(i).gameObject).ToArray();
    }

    static int[] Active(List<GameObject> roots, string holder)
    {
        GameObject[] children = Tiles(roots, holder);
        return Enumerable.Range(0, children.Length).Where(i => children[i].activeSelf).ToArray();
    }

    [Fact]
    public void StartFillsEveryGridFromItsFeedAndThenHidesTheLoadingScreen()
    {
        List<GameObject> roots = Load(Feeds);

        string[] screens = { "Anime", "Apps", "Blog", "Books", "Movies", "News", "Products" };
        Assert.Equal(new[] { 25, 20, 3, 25, 25, 3, 20 }, screens.Select(screen => Tiles(roots, screen + "/primaryGrid").Length));
        foreach (string screen in new[] { "Anime", "Apps", "Blog", "News", "Products" })
        {
            JsonData entries = Entries(screen);
            string[] titles = Enumerable.Range(0, entries.Count).Select(i => entries[i][Feed[screen][2]].ToString()).ToArray();
            string[] shown = Enumerable.Range(0, titles.Length).Select(i => Text(roots, screen + "/primaryGrid/" + i + "/title")).ToArray();
            // News keeps the feed order; the others are shuffled
            if (screen != "News")
            {
                Array.Sort(titles);
                Array.Sort(shown);
            }
            Assert.Equal(titles, shown);
        }
        Color theme = Scene.Find(roots, "Main").GetComponent<Main>().selected_color;
        // The first Anime title is expected to take the theme's selected colour.
        Assert.Equal(theme, Scene.Find(roots, "Anime/primaryGrid/0/title").GetComponent<Text>().color);
        Assert.False(Scene.Find(roots, "Utils/loadingScreen").activeSelf);
        Assert.Equal("", errors.ToString());
    }

    [Fact]
    public async Task AFeedThatCannotBeFetchedIsLoggedAndLeavesItsGridEmptyAndTheLoadingScreenShown()
    {
        List<GameObject> roots = Load(Feeds);
        // Saves entry 0 of Anime and of Apps while both feeds still load, so the saved grids can
        // be checked after each feed fails.
        Run(roots, "click Anime/primaryGrid/0/button", "click Anime/Save", "click Apps/primaryGrid/0/button", "click Apps/Save");

        // This mapping comes first and points the Anime bin at a stub that does not exist; the
        // test expects it to win over the general mapping.
        roots = Load("https://api.npoint.io/9d1820fa1ac3ca1dd252=file://" + Repo + "/stubs/npoint/missing;" + Feeds);
        Assert.Contains("Failed to fetch art data due to network fault", errors.ToString());
        Assert.Empty(Tiles(roots, "Anime/primaryGrid"));
        Assert.Equal(20, Tiles(roots, "Apps/primaryGrid").Length);
        // One failed feed keeps the loading screen up even though the other grids filled.
        Assert.True(Scene.Find(roots, "Utils/loadingScreen").activeSelf);
        // the favourites saved before stay listed
        Run(roots, "click Anime/Saved");
        Assert.Single(Tiles(roots, "Anime/savedGrid"));

        using (var server = new HttpListener())
        {
            int port = FreePort();
            server.Prefixes.Add("http://127.0.0.1:" + port + "/");
            server.Start();
            // Answers exactly one request with a 404 and a plain body, then closes the response.
            Task answer = Task.Run(() =>
            {
                HttpListenerResponse response = server.GetContext().Response;
                response.StatusCode = 404;
                response.OutputStream.Write(Encoding.UTF8.GetBytes("no such bin"));
                response.Close();
            });
            roots = Load("https://api.npoint.io/7b8a74363acd694ecac1=http://127.0.0.1:" + port + "/apps;" + Feeds);
            // Awaited after Load so the handler has finished, and any exception in it surfaces
            // here before the listener is disposed.
            await answer;
        }
        // The logged message carries the status code and the response body.
        Assert.Contains("Failed to fetch art data, response code 404.\nResponse:\nno such bin", errors.ToString());
        Assert.Empty(Tiles(roots, "Apps/primaryGrid"));
        Run(roots, "click Apps/Saved");
        Assert.Single(Tiles(roots, "Apps/savedGrid"));
    }

    static int FreePort()
    {
        // Port 0 lets the system choose a free port, which is read and then released for the
        // HttpListener to bind.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>
    /// detailPanel and menuBar are the child indices expected to be the only active ones under
    /// Main/panels and Utils/menuBars once the detail is open.
    /// </summary>
    [Theory]
    [InlineData("Anime", "AnimeTitle", "AnimeDescription", "WatchThisAnime", 8, 6)]
    [InlineData("Apps", "AppTitle", "AppDescription", "InstallThisApp", 2, 3)]
    [InlineData("Books", "BookTitle", "BookDescription", "BorrowThisBook", 7, 5)]
    [InlineData("Movies", "MovieTitle", "MovieDescription", "WatchThisMovie", 6, 4)]
    [InlineData("News", "NewsTitle", "NewsDescription", "ReadFullArticle", 1, 0)]
    [InlineData("Products", "ProductTitle", "ProductDescription", "GetThisProduct", 3, 1)]
    public void TappingATileShowsItsEntryInTheDetailWhoseLinkOpensItsUrl(string screen, string title, string description, string link, int detailPanel, int menuBar)
    {
        List<GameObject> roots = Load(Feeds);
        Run(roots, "click " + screen + "/primaryGrid/0/button");
        // One tile is opened first and the secondary grid size recorded, so the second tap can be
        // checked not to add to it.
        int secondary = Tiles(roots, screen + "/secondaryGrid").Length;
        string opened = Run(roots, "click " + screen + "/primaryGrid/1/button", "click " + screen + "/" + link);

        // The title text may hold several lines; its first line is the feed title used to find the
        // entry.
        JsonData entry = Entry(screen, Text(roots, screen + "/" + title).Split('\n')[0]);
        Assert.EndsWith(entry[Feed[screen][3]].ToString(), Text(roots, screen + "/" + description));
        Assert.Equal("OpenURL " + entry[Feed[screen][4]], opened);
        Assert.False(Scene.Find(roots, "Main/" + screen + "Panel").activeSelf);
        Assert.Equal(new[] { detailPanel }, Active(roots, "Main/panels"));
        Assert.Equal(new[] { menuBar }, Active(roots, "Utils/menuBars"));
        // The secondary grid holds one tile per primary tile, and opening another detail leaves
        // its size unchanged.
        Assert.Equal(Tiles(roots, screen + "/primaryGrid").Length, secondary);
        Assert.Equal(secondary, Tiles(roots, screen + "/secondaryGrid").Length);
        Assert.Equal("", errors.ToString());
    }

    [Theory]
    [InlineData("Anime", "WatchThisAnime")]
    [InlineData("Apps", "InstallThisApp")]
    [InlineData("Books", "BorrowThisBook")]
    [InlineData("Movies", "WatchThisMovie")]
    [InlineData("News", "ReadFullArticle")]
    [InlineData("Products", "GetThisProduct")]
    public void ASavedItemIsListedKeptAcrossRestartsAndCleared(string screen, string link)
    {
        List<GameObject> roots = Load(Feeds);
        // opened is the OpenURL line for entry 0's link, compared later with what its saved tile
        // prints.
        string opened = Run(roots, "click " + screen + "/primaryGrid/0/button", "click " + screen + "/" + link);
        Run(roots, "click " + screen + "/Save");
        Assert.EndsWith("saved for later!", Text(roots, "Utils/notification"));
        Run(roots, "click " + screen + "/Save");
        Assert.EndsWith("already saved!", Text(roots, "Utils/notification"));

        // nothing is saved while the saved view is open
        Run(roots, "click " + screen + "/Saved", "click " + screen + "/primaryGrid/1/button", "click " + screen + "/Save", "click " + screen + "/Saved");
        Assert.Single(Tiles(roots, screen + "/savedGrid"));
        Assert.False(Scene.Find(roots, screen + "/NoSavedItems").activeSelf);
        // Tapping a saved tile opens its URL directly rather than a detail view.
        Assert.Equal(opened, Run(roots, "click " + screen + "/savedGrid/0/button"));

        // Rebuilding over the same PlayerPrefs file shows the item is read back from storage.
        roots = Load(Feeds);
        Assert.Equal(opened, Run(roots, "click " + screen + "/Saved", "click " + screen + "/savedGrid/0/button"));

        Run(roots, "click " + screen + "/Clear");
        Assert.Empty(Tiles(roots, screen + "/savedGrid"));
        Assert.True(Scene.Find(roots, screen + "/NoSavedItems").activeSelf);
        Assert.EndsWith("items cleared!", Text(roots, "Utils/notification"));
        // Clicking Saved again after Clear must still leave the saved grid empty.
        Run(roots, "click " + screen + "/Saved");
        Assert.Empty(Tiles(roots, screen + "/savedGrid"));
        Assert.Equal("", errors.ToString());
    }

    [Fact]
    public void ABlogTileShowsItsPostAndOpensItsPdf()
    {
        List<GameObject> roots = Load(Feeds);
        // Tile 2's shown title is read back, so the check holds whichever entry the shuffle put
        // there.
        JsonData entry = Entry("Blog", Text(roots, "Blog/primaryGrid/2/title"));
        Assert.Equal(entry["category"].ToString(), Text(roots, "Blog/primaryGrid/2/category"));
        // A blog tile opens its PDF straight away, with no detail panel in between.
        Assert.Equal("OpenURL " + entry["blog_pdf"], Run(roots, "click Blog/primaryGrid/2/button"));
    }
}
