/*
 * Checks the rules beneath the journeys. It covers HTML-to-rich-text conversion and JSON reading
 * in Disease; adding, replacing, removing and saving in DiseaseManager; and migration and
 * blacklist handling in ApplicationManager. It also covers the error and offline paths of update,
 * login, billing and screen switching. Disease tests build objects directly from SimpleJSON. The
 * rest open a TestApp, sometimes with false, under which the app sees no connection, and check
 * preferences, the server's records, the screen and the log.
 */
using System.IO;
using Prime31;
using SimpleJSON;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules, branches and error paths the jobs rest on, grouped by the part that holds them.
/// </summary>
public class RuleTests
{
    /// <summary>
    /// Wraps the HTML as a JSON string, with System.Text.Json doing the quoting and escaping. It
    /// then reads that string with SimpleJSON into a Disease and returns the converted description.
    /// </summary>
    private static string Convert(string html)
    {
        return new Disease(JSON.Parse("{\"description\": " + System.Text.Json.JsonSerializer.Serialize(html) + "}")).GetDescription();
    }

    [Fact]
    public void Disease_ConvertsHtmlToRichText()
    {
        // Ordered lists are indented and numbered in bold, from 1 again in each list.
        Assert.Equal("\r\na\t<b>1</b>. um\t<b>2</b>. dois\t<b>1</b>. tres", Convert("<p>a</p><ol><li>um</li><li>dois</li></ol><ol><li>tres</li></ol>"));
        // list-style-type:circle changes the bullet from • to ○.
        Assert.Equal("\r\n• a\r\n\r\n○ b\r\n", Convert("<ul>\r\n<li>a</li>\r\n</ul>\r\n<ul style=\"list-style-type:circle;\">\r\n<li>b</li>\r\n</ul>"));
        // strong and em become b and i, u is dropped, and <br /> becomes a bare \n.
        Assert.Equal("<b>b</b> <i>i</i> u\nx", Convert("<strong>b</strong> <em>i</em> <u>u</u><br />x"));
        // A span colour style and a font color attribute both become rich-text color tags.
        Assert.Equal("<color=#cc0000>r</color> <color=#00ff00>g</color>", Convert("<span style=\"color:#cc0000\">r</span> <font color=\"#00ff00\">g</font>"));
        // Each 40 px of left margin is a tab.
        Assert.Equal("\t\tx", Convert("<p style=\"margin-left:80px;\">x</p>"));
        // Entities are decoded after the tags, so an escaped tag stays text.
        Assert.Equal("ção ≥ &lt;", Convert("&ccedil;&atilde;o &ge; &amp;lt;"));
        // The empty paragraph and the four source line breaks give only two breaks before x.
        Assert.Equal("\r\n\r\nx", Convert("<p></p>\r\n\r\n\r\n\r\n<p>x</p>"));
    }

    [Fact]
    public void Disease_FromJsonTrimsTheNameAndIsPaidWithoutIsFree()
    {
        Disease disease = new Disease(JSON.Parse("{\"id\": 7, \"name\": \" Gripe \", \"description\": \"\"}"));
        Assert.Equal(7, disease.GetId());
        Assert.Equal("Gripe", disease.GetName());
        Assert.False(disease.IsFree());
        // An object with no name or description still loads, and isFree true makes the disease
        // free.
        Assert.True(new Disease(JSON.Parse("{\"id\": 7, \"isFree\": true}")).IsFree());
    }

    [Fact]
    public void DiseaseManager_ReplacesRemovesKeepsFavouritesAndSavesThem()
    {
        using (new TestApp(false))
        {
            DiseaseManager.FromJSON((JSONArray)JSON.Parse("[{\"id\": 1, \"name\": \"A\", \"description\": \"a\", \"isFree\": true}, {\"id\": 2, \"name\": \"B\", \"description\": \"b\"}]"));
            DiseaseManager.LoadFavoriteDiseases();
            DiseaseManager.AddToFavorites(DiseaseManager.GetDiseaseById(2));
            // Adding the same disease twice saves its id only once, as "2".
            DiseaseManager.AddToFavorites(DiseaseManager.GetDiseaseById(2));
            DiseaseManager.SaveFavorites();
            Assert.Equal("2", PlayerPrefsManager.GetFavoriteDiseasesIdList());

            // An update with a known id replaces that disease.
            DiseaseManager.UpdateFromJSON((JSONArray)JSON.Parse("[{\"id\": 1, \"name\": \"A2\", \"description\": \"a2\", \"isFree\": true}]"));
            Assert.Equal(2, DiseaseManager.GetDiseases().Count);
            // Each disease is saved under the key disease plus its id, as its id, name,
            // description and isFree joined by ¬.
            Assert.Equal("1¬A2¬a2¬True", PlayerPrefs.GetString("disease1"));

            // A removal takes the disease out of the list, the favourites and the saved data.
            DiseaseManager.OnDiseasesRemoved((JSONArray)JSON.Parse("[2]"));
            Assert.Null(DiseaseManager.GetDiseaseById(2));
            Assert.False(PlayerPrefs.HasKey("disease2"));
            // The saved id list loses 2 as well.
            Assert.Equal(new[] { 1 }, PlayerPrefsManager.GetDiseasesId());
            Assert.Equal("", PlayerPrefsManager.GetFavoriteDiseasesIdList());

            DiseaseManager.LoadFromDisk();
            // Reloading from disk reads back the replaced disease.
            Assert.Equal("A2", Assert.Single(DiseaseManager.GetDiseases()).GetName());

            // Removing the last disease leaves no saved ids, and a later removal finds none.
            DiseaseManager.OnDiseasesRemoved((JSONArray)JSON.Parse("[1]"));
            // With no diseases left, the saved id list is null rather than empty, and removing
            // again leaves it null.
            Assert.Null(PlayerPrefsManager.GetDiseasesId());
            DiseaseManager.OnDiseasesRemoved((JSONArray)JSON.Parse("[1]"));
            Assert.Null(PlayerPrefsManager.GetDiseasesId());
        }
    }

    [Fact]
    public void ApplicationManager_MigratesOldModelPrefs()
    {
        using (TestApp app = new TestApp(false))
        {
            // Saved diseases without the premium-build flag: bought under the old model.
            PlayerPrefsManager.SaveDiseasesId(new System.Collections.Generic.List<int> { 1 });
            PlayerPrefsManager.Register("old@example.com");
            app.Start();
            // On start, the old buyer is made premium and paid, and the old registration is
            // cleared.
            Assert.True(ApplicationManager.IsPremium());
            Assert.True(PlayerPrefsManager.IsPaidApp());
            Assert.False(PlayerPrefsManager.IsRegistered());

            // Once migrated, nothing is cleared again.
            PlayerPrefsManager.SaveAsAnonymous();
            app.Start();
            Assert.True(PlayerPrefsManager.IsAnonymous());
            Assert.True(ApplicationManager.IsPremium());
        }
        using (TestApp app = new TestApp(false))
        {
            // A premium flag set with no saved diseases does not survive the start.
            PlayerPrefsManager.SetPremium(true);
            app.Start();
            Assert.False(ApplicationManager.IsPremium());
            Assert.False(PlayerPrefsManager.IsPaidApp());
        }
    }

    [Fact]
    public void ApplicationManager_BlacklistFlagFollowsTheServerAndHoldsOffline()
    {
        using (TestApp app = new TestApp(false))
        {
            TestApp.SetUser(false);
            PlayerPrefsManager.SetBlackListFlag();
            app.Start();
            // With no connection, the saved blacklist flag alone makes the app quit.
            Assert.True(Player.HasQuit);
        }
        using (TestApp app = new TestApp())
        {
            TestApp.SetUser(false);
            PlayerPrefsManager.SetBlackListFlag();
            // Online, the server's list decides: this device is not on it, so the flag is cleared
            // and the list is shown.
            Assert.Contains("Name \"Queimadura\"", app.Start());
            Assert.False(Player.HasQuit);
            Assert.False(PlayerPrefsManager.IsInBlackList());
        }
    }

    [Fact]
    public void ApplicationManager_UpdateAsksOnlyForChangesSinceTheSavedVersion()
    {
        using (TestApp app = new TestApp())
        {
            TestApp.SetUser(true);
            // With minor version 7 saved, only the changes after version 7 are requested.
            PlayerPrefsManager.SaveAppMinorVersion(7);
            app.Start();
            app.Do("tap Informações", "tap Atualizar doenças", "tap OK", "tap OK");
            // Only the disease added in 1.8 arrives; the one removed in 1.7 stays.
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, PlayerPrefsManager.GetDiseasesId());
            // The update also saves its date under updatedatetime.
            Assert.Equal("2026-11-30", PlayerPrefs.GetString("updatedatetime"));
        }
    }

    [Fact]
    public void Update_OfflineShowsNoConnectionAndCancelGoesBack()
    {
        using (TestApp app = new TestApp(false))
        {
            TestApp.SetUser(true);
            app.Start();
            // Offline, the confirmed update shows Sem conexão over the information screen, and OK
            // dismisses it.
            string screen = app.Do("tap Informações", "tap Atualizar doenças", "tap OK");
            Assert.Contains("Sem conexão", screen);
            Assert.Contains("Version \"Versão 1.6\"", screen);
            Assert.DoesNotContain("Sem conexão", app.Do("tap OK"));

            // Cancelar on the internet warning goes back to the information screen.
            screen = app.Do("tap Atualizar doenças", "tap Cancelar");
            Assert.Contains("Version \"Versão 1.6\"", screen);
            Assert.DoesNotContain("usa a internet", screen);
        }
    }

    [Fact]
    public void Login_RejectsBlankAndInvalidEmails()
    {
        using (TestApp app = new TestApp())
        {
            app.Start();
            // The four inputs are a blank, a missing domain, a space, and a double dot in the
            // local part.
            foreach (string email in new[] { "   ", "ana@", "ana example.com", "ana..b@example.com" })
            {
                Assert.Contains("E-mail inválido", app.Do("type EmailInput " + email, "tap Entrar"));
                // Each error is dismissed with OK, so the next e-mail starts from the form.
                Assert.DoesNotContain("E-mail inválido", app.Do("tap OK"));
            }
            Assert.Empty(app.server.registrations);
            // Dots, a plus sign and a subdomain are all accepted.
            Assert.Contains("Name \"Queimadura\"", app.Do("type EmailInput Ana.B+news@mail.example.com", "tap Entrar"));
        }
    }

    [Fact]
    public void Login_AnonymousEntryIsKeptAndSkipsTheForm()
    {
        using (TestApp app = new TestApp())
        {
            app.Start();
            app.Do("tap Entrar sem cadastro");
            // An anonymous entry registers with the server using a null e-mail.
            Assert.Null(Assert.Single(app.server.registrations).email);
            Assert.True(PlayerPrefsManager.IsAnonymous());
            Assert.False(PlayerPrefsManager.IsRegistered());

            // A second start skips the form and opens the list.
            string screen = app.Start();
            Assert.Contains("Name \"Queimadura\"", screen);
            Assert.DoesNotContain("EmailInput", screen);
        }
    }

    [Fact]
    public void Login_OfflineGoesToTheListWithoutRegistering()
    {
        using (TestApp app = new TestApp(false))
        {
            string screen = app.Start();
            Assert.Contains("Name \"Queimadura\"", screen);
            Assert.DoesNotContain("EmailInput", screen);
            // Offline, the user is neither registered nor anonymous, and the app stays open.
            Assert.False(PlayerPrefsManager.IsRegistered() || PlayerPrefsManager.IsAnonymous());
            Assert.False(Player.HasQuit);
        }
    }

    [Fact]
    public void Billing_APurchaseMadeByTheTestOpensThePaidDisease()
    {
        using (TestApp app = new TestApp())
        {
            TestApp.SetUser(false);
            app.Start();
            // Cancelar on the offer leaves the paid disease closed.
            Assert.DoesNotContain("Title \"Entorse\"", app.Do("tap Entorse", "tap Cancelar"));

            GoogleIAB.SetForTest(true);
            // With SetForTest(true), the purchase goes through, opens the disease and records the
            // device as premium.
            Assert.Contains("Title \"Entorse\"", app.Do("tap Entorse", "tap OK"));
            Assert.True(ApplicationManager.IsPremium());
            Assert.Contains(SystemInfo.deviceUniqueIdentifier, app.server.premiumDevices);

            // A premium user opens paid diseases at once.
            Assert.Contains("Title \"Picada de inseto\"", app.Do("tap Voltar", "tap Picada de inseto"));
        }
    }

    [Fact]
    public void ScreenManager_PopupsOpenOverTheCurrentScreenWhichKeepsTheBackKey()
    {
        using (TestApp app = new TestApp())
        {
            TestApp.SetUser(false);
            app.Start();
            // The back key first closes an open disease, and only then asks to exit.
            string screen = app.Do("tap Febre", "back");
            Assert.DoesNotContain("Title \"Febre\"", screen);
            Assert.DoesNotContain("Deseja sair", screen);
            // So it does while the disease slides in again over a slide-out cut short.
            DiseaseInfo diseaseInfo = TestApp.Find<DiseaseInfo>();
            app.Do("tap Febre");
            // Calling Hide(false) and then Show at once starts the slide-in while the slide-out is
            // cut short.
            diseaseInfo.Hide(false);
            diseaseInfo.Show();
            Assert.DoesNotContain("Deseja sair", app.Do("back"));

            // Of the two backs, the first closes the disease and the second asks to exit, with the
            // list visible behind.
            screen = app.Do("back", "back");
            Assert.Contains("Deseja sair", screen);
            Assert.Contains("Name \"Febre\"", screen);

            // Leaving the list closes an open disease, and the list is shown on return.
            screen = app.Do("tap Cancelar", "tap Queimadura", "tap Informações", "tap Doenças");
            Assert.Contains("Name \"Febre\"", screen);
            Assert.DoesNotContain("Title \"Queimadura\"", screen);

            // An unknown screen name is logged as an error.
            ScreenManager.Show("PromocodePopup", null);
            Assert.Contains("Nenhuma tela encontrada com o nome PromocodePopup", app.Log);
        }
    }
}
