/*
 * Drives the app from end to end, one test for each user journey. Each test opens a TestApp,
 * starts it with Start (given a scene name or none) and feeds it player commands through Do. It
 * then checks the returned text screen, the saved preferences, the records in app.server and the
 * log. Screens are matched in the player's printed form, an object's name followed by its quoted
 * text, so Name "Queimadura" is an object named Name showing that disease. A few steps the screen
 * cannot reach, such as a hidden restore button or the pause message, are called directly on
 * components found with TestApp.Find.
 */
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Prime31;
using UnityEngine;
using Xunit;

/// <summary>
/// One short test a job, through the app as the player runs it.
/// </summary>
public class JobTests
{
    [Fact]
    public void Start_GoesFromSplashToLoginWithTheDefaultCatalogue()
    {
        using (TestApp app = new TestApp())
        {
            // The splash scene settles on the e-mail form. A fresh install counts as a premium
            // build whose user is not yet premium, with the five default disease ids saved.
            Assert.Contains("Informe seu e-mail", app.Start("Splash"));
            Assert.True(PlayerPrefsManager.IsPremiumBuild());
            Assert.False(ApplicationManager.IsPremium());
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, PlayerPrefsManager.GetDiseasesId());
        }
    }

    [Fact]
    public void Login_RegistersAValidEmailWithTheNewsletter()
    {
        using (TestApp app = new TestApp())
        {
            app.Start();
            string screen = app.Do("type EmailInput ana@example.com", "tap Entrar");

            // The disease list on screen shows that the login went through to the catalogue.
            Assert.Contains("Name \"Queimadura\"", screen);
            CatalogServer.Registration registration = Assert.Single(app.server.registrations);
            Assert.Equal("ana@example.com", registration.email);
            Assert.True(registration.newsletter);
            Assert.Equal("ana@example.com", PlayerPrefsManager.GetRegisteredEmail());
        }
    }

    [Fact]
    public void Catalogue_OpensAFreeDiseaseAndOffersPremiumForAPaidOne()
    {
        using (TestApp app = new TestApp())
        {
            TestApp.SetUser(false);
            app.Start();

            // tap matches a button by its object name or by the text of its first Text child, so
            // the list entry showing Queimadura is found; when several match, the last active one
            // wins.
            string screen = app.Do("tap Queimadura");
            Assert.Contains("Title \"Queimadura\"", screen);
            Assert.Contains("Resfrie o local", screen);
            // Screen prints only active objects, so the list's absence means it is deactivated
            // while the disease page is open.
            Assert.DoesNotContain("Name \"Febre\"", screen);
            Assert.DoesNotContain("Title \"Queimadura\"", app.Do("tap Voltar"));

            screen = app.Do("tap Entorse");
            // For a paid disease, a user who is not premium gets the offer with its price, and the
            // disease page stays closed.
            Assert.Contains("apenas na versão premium", screen);
            Assert.Contains("Price \"R$ 4,99\"", screen);
            Assert.DoesNotContain("Title \"Entorse\"", screen);
        }
    }

    [Fact]
    public void Favourites_StarAddsAndRemovesAndTheyLastARestart()
    {
        using (TestApp app = new TestApp())
        {
            TestApp.SetUser(false);
            app.Start();
            Assert.Contains("sprite: star_on", app.Do("tap Febre", "tap FavoriteButton"));

            // Starting again reloads the scene and marks every object destroyed, so the star found
            // next can only come from the saved favourites.
            app.Start();
            string screen = app.Do("tap Favoritos");
            Assert.Contains("Name \"Febre\"", screen);
            Assert.DoesNotContain("Name \"Queimadura\"", screen);
            Assert.Contains("sprite: star_on", app.Do("tap Febre"));

            Assert.DoesNotContain("\"Febre\"", app.Do("tap FavoriteButton", "tap Voltar"));
            // Removing the last favourite saves an empty id list.
            Assert.Equal("", PlayerPrefsManager.GetFavoriteDiseasesIdList());
        }
    }

    [Fact]
    public void Premium_UnpaidPurchaseGoesBackAndAnOwnedOneRestores()
    {
        using (TestApp app = new TestApp())
        {
            TestApp.SetUser(false);
            app.Start();
            // Without a purchase, the flow ends back on the information screen and the user is
            // still not premium.
            Assert.Contains("Version \"Versão 1.6\"", app.Do("tap Informações", "tap Versão premium", "tap OK"));
            Assert.False(ApplicationManager.IsPremium());

            // The restore button is hidden in every state; the test calls what it would.
            AppInformation information = TestApp.Find<AppInformation>();
            information.OnRestorePurchaseButtonClick();
            // look only settles frames, which lets the restore's work finish before the screen is
            // read.
            Assert.Contains("Nenhuma compra encontrada", app.Do("look"));
            Assert.False(ApplicationManager.IsPremium());

            // Once SetForTest names the premium product, the same restore succeeds, shows the
            // catalogue update button and reports the device to the server.
            GoogleIAB.SetForTest(false, InAppPurchaseManager.PREMIUM_VERSION_PRODUCT_ID);
            app.Do("tap OK");
            information.OnRestorePurchaseButtonClick();
            string screen = app.Do("look");
            Assert.Contains("Compra restaurada", screen);
            Assert.Contains("Atualizar doenças", screen);
            Assert.True(ApplicationManager.IsPremium());
            Assert.Contains(SystemInfo.deviceUniqueIdentifier, app.server.premiumDevices);
        }
    }

    [Fact]
    public void InfoScreen_ShowsVersionOpensLinksAndAuthorsAndClearsData()
    {
        using (TestApp app = new TestApp())
        {
            TestApp.SetUser(false);
            app.Start();
            string screen = app.Do("tap Informações");
            Assert.Contains("Version \"Versão 1.6\"", screen);
            Assert.Contains("Versão premium", screen);
            // With SetUser(false), the catalogue update button is absent.
            Assert.DoesNotContain("Atualizar doenças", screen);

            // The user left the app and came back once before (the engine's pause message).
            AppInformation information = TestApp.Find<AppInformation>();
            // OnApplicationPause is private and found here with no parameters, so it is invoked
            // through reflection with no arguments.
            typeof(AppInformation).GetMethod("OnApplicationPause", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(information, null);
            app.Do("tap Página no Facebook");
            Assert.Matches("OpenURL: fb://page/\\d+\n(.*\n)*OpenURL: https://www.facebook.com/pages/", app.Log);

            screen = app.Do("tap Autores");
            Assert.Contains("Authors \"", screen);
            Assert.DoesNotContain("Logo", screen);
            screen = app.Do("tap Voltar");
            Assert.Contains("Logo", screen);
            Assert.DoesNotContain("Authors \"", screen);
            app.Do("tap Autores");
            // The back key closes the authors panel, as the Voltar button does.
            Assert.DoesNotContain("Authors \"", app.Do("back"));
            // Leaving the screen while the panel still slides in closes it for good.
            information.OnAboutAuthorsButtonClick();
            Assert.Contains("Logo", app.Do("tap Doenças", "tap Informações"));

            app.Do("tap Apagar dados");
            // Clearing data quits the app and resets the premium-build flag that a fresh install
            // sets.
            Assert.True(Player.HasQuit);
            Assert.False(PlayerPrefsManager.IsPremiumBuild());
        }
    }

    [Fact]
    public void Update_DownloadsTheChangesSavesTheVersionAndReloads()
    {
        using (TestApp app = new TestApp())
        {
            TestApp.SetUser(true);
            app.Start();
            // The update first warns that it uses the internet, then confirms the refreshed list.
            Assert.Contains("usa a internet", app.Do("tap Informações", "tap Atualizar doenças"));
            Assert.Contains("Lista de doenças atualizada", app.Do("tap OK"));

            string screen = app.Do("tap OK");
            // The downloaded changes add Insolação, drop Picada de inseto, store descriptions
            // already converted to rich text and save minor version 8.
            Assert.Contains("Name \"Insolação\"", screen);
            Assert.DoesNotContain("Picada de inseto", screen);
            Assert.Contains("<b>1</b>. Ofereça água", DiseaseManager.GetDiseaseById(3).GetDescription());
            Assert.Equal(8, PlayerPrefsManager.GetAppMinorVersion());

            // A second update finds nothing new, and the version label then carries the update
            // date.
            Assert.Contains("Nenhuma atualização", app.Do("tap Informações", "tap Atualizar doenças", "tap OK"));
            Assert.Contains("Version \"Versão 1.8 - Atualizado 11/26\"", app.Do("tap OK"));
        }
    }

    [Fact]
    public void Blacklist_ABlockedDeviceSavesTheFlagAndQuits()
    {
        using (TestApp app = new TestApp())
        {
            // Writing the device id into the file at blacklistPath puts this device on the
            // blacklist before the first start.
            System.IO.File.WriteAllText(app.blacklistPath, SystemInfo.deviceUniqueIdentifier + "\n");
            app.Start();
            Assert.True(Player.HasQuit);
            Assert.True(PlayerPrefsManager.IsInBlackList());
        }
    }

    [Fact]
    public void BackKey_OnTheListAsksToExit()
    {
        using (TestApp app = new TestApp())
        {
            TestApp.SetUser(false);
            app.Start();
            // On the disease list, the back key opens an exit question; Cancelar dismisses it and
            // OK quits.
            Assert.Contains("Deseja sair", app.Do("back"));
            Assert.DoesNotContain("Deseja sair", app.Do("tap Cancelar"));
            app.Do("back", "tap OK");
            Assert.True(Player.HasQuit);
        }
    }

    [Fact]
    public void Widgets_FpsMenuToggleBackButtonAndPool()
    {
        using (TestApp app = new TestApp())
        {
            app.Start();
            // wait runs frames until 1.1 s of game time has passed, long enough for the counter to
            // show a rate in the thirties. The text colour prints after the text as RGBA hex.
            Assert.Matches("FPS \"3\\d\" #0000FFFF", app.Do("wait 1.1"));
            // One tap turns the newsletter toggle off.
            Assert.Contains("NewsToggle [button] sprite: checkbox_off", app.Do("tap NewsToggle"));

            string screen = app.Do("tap Entrar sem cadastro", "tap Favoritos");
            // The selected tab's label is white, and the other keeps its red.
            Assert.Contains("Label \"Favoritos\" #FFFFFFFF", screen);
            Assert.Contains("Label \"Doenças\" #A20F26FF", screen);

            app.Do("tap Doenças", "tap Febre");
            BackButton backButton = TestApp.Find<BackButton>();
            // A tap sends down and up together, so the handlers are called one at a time to see
            // the pressed state: the label's alpha drops while pressed and returns to FF on
            // release.
            backButton.OnPointerDown(null);
            Assert.Contains("Label \"Voltar\" #323232B4", app.Do("look"));
            backButton.OnPointerUp(null);
            Assert.Contains("Label \"Voltar\" #323232FF", app.Do("look"));

            // Five diseases from a pool of four: one more is made, once, and then reused.
            Assert.Single(Regex.Matches(app.Log, "ultrapassou o limite do Pool"));
        }
    }

    [Fact]
    public void PublicCalls_PrintAllStringUtilsAndPurchaseManager()
    {
        using (TestApp app = new TestApp())
        {
            TestApp.SetUser(false);
            app.Start();
            DiseaseManager.PrintAll();
            // PrintAll writes the catalogue to the log as C# source, one new Disease per entry,
            // with $#enter#$ between entries. Line breaks in the log are flattened before
            // matching.
            Assert.Matches("Disease\\[\\] diseases = new Disease\\[\\] \\{new Disease\\(1,\"Queimadura\", \"<b>O que fazer:</b>.*\", True\\),\\$#enter#\\$new Disease\\(2,", app.Log.Replace("\r\n", " "));

            Assert.Equal("Acao e agua ", StringUtils.RemoveAccents("Ação e água "));
            // Text made only of spaces comes back empty, while a trailing space after words is
            // kept.
            Assert.Equal("", StringUtils.RemoveAccents("  "));
            Assert.True(StringUtils.ContainsAccents("Febre amarela é"));
            Assert.False(StringUtils.ContainsAccents("Febre"));

            Assert.Equal("R$ 4,99", InAppPurchaseManager.GetProductById(InAppPurchaseManager.PREMIUM_VERSION_PRODUCT_ID).GetFormattedPrice());
            // An unknown product id gives null.
            Assert.Null(InAppPurchaseManager.GetProductById("outro"));
            Assert.False(InAppPurchaseManager.IsPremiumPurchased());
            // A local restore makes the user premium at once.
            InAppPurchaseManager.RestorePurchaseLocally(InAppPurchaseManager.PREMIUM_VERSION_PRODUCT_ID);
            Assert.True(ApplicationManager.IsPremium());
        }
    }
}
