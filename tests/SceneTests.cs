/*
 * Drives whole scenes frame by frame through Play and checks the results through Host's recorded
 * labels, textures, log and loaded level. It covers the HUD, pause, game-over name entry, music,
 * credits, background, difficulty presets, the warp-zone code, fire patterns and sprite loading.
 * Most tests start from Play.Game or Play.Reset, so each one builds its own scene before stepping
 * frames. Press and KillThePlayer are shared helpers. Press taps keys in order, and KillThePlayer
 * brings up the game-over screen and returns its script so a test can change the timeout.
 */
using System.Linq;
using Fenrirex.Shmupfest;
using Shmupfest.Example;
using UnityEngine;
using Xunit;

namespace Shmupfest.Tests
{
    public class SceneTests
    {
        /// <summary>
        /// Each key is held for one frame and then followed by an idle frame, so repeated keys such
        /// as three Fire1 in a row count as separate presses.
        /// </summary>
        static void Press(params string[] keys)
        {
            foreach (var key in keys)
            {
                Play.Frames(1, key);
                Play.Frames(1);
            }
        }

        /// <summary>
        /// Kills the player through its health component, then fails the test unless a
        /// GameOverScript appears within 10 frames.
        /// </summary>
        static GameOverScript KillThePlayer()
        {
            Play.Find<PlayerScript>().health.Kill();
            Assert.True(Play.Until(() => Play.Find<GameOverScript>() != null, 10));
            return Play.Find<GameOverScript>();
        }

        [Fact]
        public void Hud_ShowsLifeScoreHighscoreAndLevel_InTheNormalAndSmallScreenLayouts()
        {
            Play.Game(waves: false);
            Highscores.AddScore(new ScoreLine("BEST", 1234));
            Play.Frames(1);
            // On the first frame with waves off, the highscore slot shows the 1234 just added,
            // padded to eight digits, and GET READY comes last.
            Assert.Equal(new[] { "LIFE", "SCORE", "00000000", "HIGHSCORE", "00001234", "GET READY" }, Host.Labels);
            // At the normal resolution the full life bar is 94 wide.
            Assert.Equal(94, Host.Textures.Single(t => t.texture.name == "lifebar").rect.width);

            // By 125 frames GET READY has given way to the level label.
            Play.Frames(125);
            Assert.Equal("LEVEL 1", Host.Labels.Last());
            Screen.SetResolution(320, 240, false);
            Play.Find<PlayerScript>().health.Damage(1);
            Play.Frames(1);
            Assert.Equal(50, Host.Textures.Single(t => t.texture.name == "lifebar frame").rect.width);
            // After Damage(1) on 320x240 the bar keeps two thirds of its width and is drawn at
            // half size, so the expected width is 97 * 2 / 3 * 0.5, about 32.333, compared to
            // three decimals.
            Assert.Equal(97 * 2 / 3f * 0.5f, Host.Textures.Single(t => t.texture.name == "lifebar").rect.width, 3);
        }

        [Fact]
        public void Pause_FreezesTimeAndMusicAndShowsThePauseObject_AgainResumes()
        {
            Play.Game(waves: false);
            Play.Frames(10);
            var player = Play.Find<PlayerScript>();
            var music = Play.Find<Musics>().GetComponent<AudioSource>();
            var song = music.clip.name;
            Press("Pause");
            // The camera position is taken once the game is paused, to prove that 360 paused
            // frames do not move it.
            var camera = Camera.main.transform.position;
            // 360 frames are the 6 s pause named below.
            Play.Frames(360);

            Assert.Equal(0, Time.timeScale);
            Assert.True(player.pauseObject.activeSelf);
            Assert.False(music.isPlaying);
            Assert.Equal(camera, Camera.main.transform.position);
            Press("Pause");
            Assert.Equal(1, Time.timeScale);
            Assert.False(player.pauseObject.activeSelf);
            Assert.True(music.isPlaying);
            // The 10 s song goes on after the 6 s pause for the rest of its time.
            Play.Frames(300);
            Assert.Equal(song, music.clip.name);
        }

        [Fact]
        public void GameOver_UpAndDownPickWithWrapAround_FireConfirms_ThenTheScoreIsSavedAndHighscoresLoad()
        {
            Play.Game(waves: false);
            Play.Frames(1);
            Play.Find<ScoreScript>().Value = 1234;
            KillThePlayer();
            // Up wraps from A to the backslash, and Fire1 confirms it. Down moves back to A, and
            // the three remaining Fire1 presses fill the other slots with A, giving \AAA.
            Press("Vertical=1", "Fire1", "Vertical=-1", "Fire1", "Fire1", "Fire1");

            Assert.True(Play.Logged("Input name: \\AAA"));
            // Waits up to 200 frames for the Highscores scene to load.
            Assert.True(Play.Until(() => Host.LoadedLevel == "Highscores", 200));
            Assert.Equal("\\AAA", Highscores.LastScore.Name);
            Assert.Equal(1234, Highscores.Best);
        }

        [Fact]
        public void GameOver_TheTimeoutFillsTheNameWithSTUN_OrTheRestWithSpaces()
        {
            Play.Game(waves: false);
            Play.Frames(1);
            // A one-second timeout runs out within the 70 frames. With no input at all, the whole
            // name becomes STUN.
            KillThePlayer().timeOutInSeconds = 1;
            Play.Frames(70);
            Assert.True(Play.Logged("Input name: STUN"));

            Play.Game(waves: false);
            Play.Frames(1);
            KillThePlayer().timeOutInSeconds = 1;
            // Down moves the first slot from A to B.
            Press("Vertical=-1");
            // A touch held over several frames confirms one slot.
            Play.Frames(10, "touch=500,400");
            Play.Frames(70);
            // After the timeout, the three unconfirmed slots become spaces.
            Assert.True(Play.Logged("Input name: B   "));
        }

        [Fact]
        public void Music_PlaysSongsWithTheirTitle_FadesInAndOut_NextAndPreviousWrap_OnePlayerAcrossScenes()
        {
            // Another object's AudioSource, removed with its scene, is not the player's.
            Play.Reset();
            new GameObject("Speaker").AddComponent<AudioSource>();
            Scenes.BuildGame(null);
            Play.Frames(1);
            var musics = Play.Find<Musics>();
            var source = musics.GetComponent<AudioSource>();
            var title = Play.Find<GUIText>();
            // The title shows a note sign followed by the clip name.
            Assert.Equal("♪ " + source.clip.name, title.text);
            // Checked at 150 frames and again 300 frames later, the faded-in volume stays between
            // 0.4 and 0.6.
            Play.Frames(150);
            Assert.InRange(source.volume, 0.4f, 0.6f);
            Play.Frames(300);
            Assert.InRange(source.volume, 0.4f, 0.6f);

            var first = source.clip.name;
            // Backspace switches away from the first song and destroys the title object, which
            // Unity then compares equal to null.
            Press("Backspace");
            Assert.NotEqual(first, source.clip.name);
            Assert.True(title == null);
            // NextSong returns to the first song. Two PreviousSong calls then wrap round to that
            // same song again.
            musics.NextSong();
            Assert.Equal(first, source.clip.name);
            musics.PreviousSong();
            musics.PreviousSong();
            Assert.Equal(first, source.clip.name);

            // Loading the Game scene keeps the same single Musics instance playing and shows a new
            // title.
            Application.LoadLevel("Game");
            Play.Frames(2);
            Assert.Equal(musics, Play.Find<Musics>());
            Assert.Single(Object.FindObjectsOfType<Musics>());
            Assert.NotNull(Play.Find<GUIText>());
            Assert.True(source.isPlaying);
        }

        [Fact]
        public void Credits_ListEverySpriteGroupWithItsNames_AndTheEndLoadsTheNextScene()
        {
            Play.Reset();
            Scenes.BuildCredits();
            // Each credits line is keyed by the name of its parent object, which is the sprite
            // group.
            var entries = Object.FindObjectsOfType<TextMesh>().Select(t => t.transform.parent.name + ": " + t.text).ToList();

            Assert.Equal(9, entries.Count);
            Assert.Contains("Small: Blank_Small_Two", entries);
            Assert.Contains("Final_Boss: Blank_FinalBoss", entries);
            // The credits end on their own and load the Menu scene within 2000 frames.
            Assert.True(Play.Until(() => Host.LoadedLevel == "Menu", 2000));
        }

        [Fact]
        public void Background_ScattersTintedObjectsOverFiveScreens()
        {
            Play.Game(waves: false);
            var background = Play.Find<GenerateBackgroundScript>().transform;

            Assert.Equal(10, background.childCount);
            foreach (Transform star in background)
            {
                // Every child lies between the view's left edge and five view widths to the right,
                // and within one view height.
                Assert.InRange(star.position.x, Play.ViewCorner(0, 0).x, Play.ViewCorner(5, 0).x);
                Assert.InRange(star.position.y, Play.ViewCorner(0, 0).y, Play.ViewCorner(0, 1).y);
            }
            // The ten colours compare as distinct strings, so each object has its own tint.
            Assert.Equal(10, background.GetComponentsInChildren<SpriteRenderer>().Select(s => s.color.ToString()).Distinct().Count());
        }

        [Fact]
        public void Difficulty_PresetsSetHpGameDifficultyPowerLossAndWaveSpacing()
        {
            Play.Game("Harder", waves: false);
            Play.Frames(1);
            var player = Play.Find<PlayerScript>();
            Assert.Equal(3, player.health.hp);
            Assert.Equal(0.5f, EnemyWaveGenerator.GameDifficulty);
            // Three pickups raise power from 1 to 4. One hit on Harder then costs two levels,
            // leaving 2.
            for (int i = 0; i < 3; i++) Play.PickBonus();
            player.health.Damage(1);
            Assert.Equal(4 - 2, player.WeaponPowerLevel);

            Play.Game("Easy");
            Play.Frames(1);
            Assert.Equal(5, Play.Find<PlayerScript>().health.hp);
            var xs = Object.FindObjectsOfType<WaveScript>().Select(w => w.transform.position.x).Take(2).ToList();
            // Easy keeps the full space after Small waves.
            Assert.Equal(2 + 5, xs[1] - xs[0], 2);
        }

        [Fact]
        public void WarpZone_TheKonamiCodeSpawnsTheWarpShip_EachOneWorthLess()
        {
            Play.Game(waves: false);
            Play.Frames(1);
            var code = new[] { "UpArrow", "UpArrow", "DownArrow", "DownArrow", "LeftArrow", "RightArrow", "LeftArrow", "RightArrow", "B", "A" };
            // Entering the code twice spawns two warp ships.
            Press(code);
            Press(code);

            var ships = Object.FindObjectsOfType<EnemyScript>().Where(e => e.name == "Warpzone(Clone)").ToList();
            // The first ship is worth 5000 and the second half that, 2500.
            Assert.Equal(new[] { 5000, 2500 }, ships.Select(s => s.GetComponent<ScoreOnDeathScript>().value));
            Assert.Equal("Blank_Warpzone___placeholder", ships[0].GetComponent<SpriteRenderer>().sprite.name);
        }

        [Fact]
        public void FirePatterns_FilesMapToTypesByName_FinalBossBeforeBoss()
        {
            // final_boss patterns must map to Final_Boss and not to Boss, even though the name
            // contains boss.
            Assert.Equal("final_boss_straight", FirePatterns.RandomPattern(SpriteType.Final_Boss).name);
            Assert.Equal("boss_straight", FirePatterns.RandomPattern(SpriteType.Boss).name);
            Assert.Equal("small_straight", FirePatterns.RandomPattern(SpriteType.Small).name);
            // Medium has no pattern, so the lookup returns null.
            Assert.Null(FirePatterns.RandomPattern(SpriteType.Medium));
        }

        [Fact]
        public void Sprites_LoadedPerTypeFromResources_ThePlayerAndEnemiesGetRandomSkins()
        {
            var sprites = SpriteDefinition.LoadSpritesFromResources();
            // Eight sprite types are loaded, and Small has two sprites.
            Assert.Equal(8, sprites.Count);
            Assert.Equal(2, sprites[SpriteType.Small].Count);

            Play.Game();
            Play.Frames(1);
            Assert.Equal("Blank_Player___placeholder", Play.Find<PlayerScript>().GetComponent<SpriteRenderer>().sprite.name);
            var skins = Object.FindObjectsOfType<EnemyScript>().Select(e => e.GetComponent<SpriteRenderer>().sprite.name).Distinct();
            // The enemies in the waves use both Small skins. The names are sorted ordinally so the
            // expected order does not depend on culture.
            Assert.Equal(new[] { "Blank_Small_Two___placeholder", "Blank_Small___placeholder" }, skins.OrderBy(n => n, System.StringComparer.Ordinal));
        }
    }
}
