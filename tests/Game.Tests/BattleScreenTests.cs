/*
 * Plays the battle scene through the same paths a player uses and checks the camera, the unit info
 * panel, the tutorial hints, sound volumes, health bars and the restart countdown. Battle resets
 * the engine, points the persistent data path at a folder, clears the battle settings and loads
 * scene 1. It then runs two seconds so the scene has started before a test acts. Type, Click and
 * Program.Tap drive it, and TextOf and Playing read back what the screen shows and which sounds
 * play. Tests that change Save's volumes set them back to 1 at the end, because Save.Instance
 * outlives a single test. The scale button, mover and save-loading tests build or call their
 * component without the scene.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Assets._Scripts;
using Assets._Scripts.All;
using Assets._Scripts.All.Buttons;
using Assets._Scripts.AudioControl;
using Assets._Scripts.Game;
using Assets._Scripts.Game.GamePlayer;
using Assets._Scripts.Game.Ui;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;
using Program = Example.Program;

namespace Game.Tests
{
    // The battle screen (camera, unit info, tutorial hints), its sounds and the restart path, in scene 1 as the
    // example builds it, played through the example's typed commands.
    public class BattleScreenTests
    {
        /// <summary>
        /// Returns the data path so a second call can pass it back in and start from what the first
        /// battle saved. A null argument makes a fresh temporary folder, so that battle starts with
        /// no save file.
        /// </summary>
        static string Battle(string dataPath = null)
        {
            dataPath = dataPath ?? Directory.CreateTempSubdirectory().FullName;
            // Set before the scene loads, so the save written during the battle lands in this
            // folder; the sound test reads SaveData back from there.
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataPath);
            Engine.Reset();
            // Cleared so the battle builds its settings afresh instead of keeping those of an
            // earlier test; GameControllerTests shows that starting the battle fills them in when
            // they are null.
            CrossSettings.BattleSettings = null;
            Example.Scenes.Register();
            SceneManager.LoadScene(1);
            // Two seconds of game time let the scene's start-up run before the test acts.
            Engine.Run(2f);
            return dataPath;
        }

        /// <summary>
        /// Looks the command up by name and passes every argument as an invariant-culture string. A
        /// fraction such as 0.5 is sent as "0.5" even under a culture that writes "0,5".
        /// </summary>
        static void Type(string command, params object[] args) =>
            Program.Commands[command].Run(args.Select(a => Convert.ToString(a, System.Globalization.CultureInfo.InvariantCulture)).ToArray());

        static void Click(string path) => Engine.Click(Program.Find(path));

        static string TextOf(string path) => Program.Find(path).GetComponent<Text>().text;

        /// <summary>
        /// Gives the first playing source whose clip has the given name, or null when none plays;
        /// the tests use the null to see that a sound was cut or never started.
        /// </summary>
        static AudioSource Playing(string clip) => UnityEngine.Object.FindObjectsOfType<AudioSource>().FirstOrDefault(s => s.isPlaying && s.clip.name == clip);

        [Fact]
        public void ADragPansTheCameraTheBuildButtonEasesItHomeAndATapShowsAUnitsInfo()
        {
            Battle();
            var camera = Camera.main.transform;

            // While the camera eases home it is locked: a finger that landed then doesn't pan it.
            Click("Build Button");
            // The drag goes from x 1000 to x 200 at height 360. It comes right after the build
            // click, while the camera is easing home, so it must not move it: the camera ends at z
            // 90.
            Type("drag", 1000, 360, 200, 360);
            Engine.Run(2f);
            // With precision 0 the position is rounded to a whole number before the comparison, so
            // any z that rounds to 90 passes.
            Assert.Equal(90f, camera.position.z, 0);

            // The same drag made once the easing is over does pan, carrying the camera past z 110.
            Type("drag", 1000, 360, 200, 360);
            Engine.Run(1f);
            Assert.True(camera.position.z > 110f, "camera at " + camera.position);
            // A second click on the build button eases the camera back to between 90 and 92 within
            // 1.5 s.
            Click("Build Button");
            Engine.Run(1.5f);
            Assert.InRange(camera.position.z, 90f, 92f);

            // The tap lands on a tower; the info panel then shows its health, the kinds of targets
            // it attacks and its defence sprite.
            Example.Program.Tap(104, 80.5f);
            Engine.Run(0.5f);
            Assert.Equal("1500 / 1500", TextOf("UI/Char Info/Health"));
            Assert.Equal("Ground  Air", TextOf("UI/Char Info/Targets"));
            // a tower's defence is Fortired, its attack Pierce
            Assert.Equal("Defence Fortired", Program.Find("UI/Char Info/Defence Type").GetComponent<Image>().sprite.name);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void OnceTheBuildPanelClosesTheHintPointsBackAtTheBuildButton()
        {
            Battle();
            Click("Build Button");
            Engine.Run(1.5f);
            // With the build panel open, this tap makes the tutorial show the hint to pick a card.
            Example.Program.Tap(111.5f, 73.5f);
            Engine.Run(0.5f);
            Assert.True(Program.Find("Tutorial/Hint Pick Card").activeSelf);
            Click("Card 1");
            Click("Buy Button");
            Click("Build Panel/Close Button");
            Engine.Run(0.5f);

            // as each coin update from 280 on rechecks the hints
            GameUiController.Instance.CheckTutorialObjects(-1);
            // Collects the editor keys of the hints that are active; the build button's hint must
            // be the only one left.
            var hints = GameUiController.Instance.listTutorialObjects.Where(h => h.tutorial_object.activeSelf).Select(h => h.editor_key);
            Assert.Equal(new[] { "Hint Build Button" }, hints);
        }

        [Fact]
        public void SoundsPlayNearTheListenerAtTheSettingsVolumesWhichAreSaved()
        {
            // Full volumes before the battle, so the music starts at 1.
            Save.Instance.Sound = Save.Instance.Music = 1f;
            var dataPath = Battle();
            Assert.Equal(1f, Playing("Battle Music").volume);
            // The bomb goes off near the listener, so at full sound its source plays.
            NetServices.Instance.SmallBomb(new Vector3(120, 0, 85));
            Assert.NotNull(Playing("SmallBomb"));
            Engine.Run(1f);

            Click("Settings Button");
            // Each drag runs across the slider's area from its right edge (1, 0.5) to its left
            // edge (0, 0.5), taking that volume to 0, as the saved 0.0 below shows.
            Type("drag", "Sounds/Area", 1, 0.5, 0, 0.5);
            Type("drag", "Music/Area", 1, 0.5, 0, 0.5);
            Click("Settings/Close Button");
            NetServices.Instance.SmallBomb(new Vector3(120, 0, 85));
            // At sound 0 the bomb's source does not play at all, rather than playing silently.
            Assert.Null(Playing("SmallBomb"));
            Assert.Equal(0f, Playing("Battle Music").volume);
            // The save file is JSON that holds both volumes as fields.
            Assert.Contains("\"sound\":0.0,\"music\":0.0", File.ReadAllText(System.IO.Path.Combine(dataPath, "SaveData")));

            // The next battle starts at the saved volumes.
            Battle(dataPath);
            Assert.Equal(0f, Playing("Battle Music").volume);
            // Puts back the full volumes for the tests that follow.
            Save.Instance.Sound = Save.Instance.Music = 1f;
        }

        [Fact]
        public void ASoundStartsAtTheSoundsVolumeAndStopsOutOfHearing()
        {
            // Half volume, so the emitter's start volume must come out no higher than 0.5.
            Save.Instance.Sound = 0.5f;
            Battle();
            var emitter = new GameObject("Emitter").transform;
            // The emitter sits at the camera, where it is surely within hearing.
            emitter.position = Camera.main.transform.position;
            AudioPlayer.Instance.PlayOnObject(emitter, "SmallBomb");
            var volume = Playing("SmallBomb").volume;
            Engine.Frame(0.05f);
            // The start volume lies above zero and at most at the sound setting of 0.5.
            Assert.InRange(volume, 0.01f, 0.5f);
            // A frame later the volume has not changed while the emitter stays put.
            Assert.Equal(Playing("SmallBomb").volume, volume);

            // Moving the emitter 100 units away takes it out of hearing; one frame later its
            // source no longer plays.
            emitter.position += new Vector3(100, 0, 0);
            Engine.Frame(0.05f);
            Assert.Null(Playing("SmallBomb"));
            Save.Instance.Sound = 1f;
        }

        [Fact]
        public void ABarShowsHealthLostInItsFirstSecondAndAWeakUnitsBarIsOneSegment()
        {
            Battle();
            // a Forest Spider has 150 health
            var unit = NetServices.Instance.GetFreeObject("Forest Spider", 1, new Assets._Scripts.Game.HexPathfinding.Index(60, 60), Quaternion.identity).GetComponent<Target>();
            Engine.Frame(0.1f);
            // Half the 150 health, so the bar's progress should settle at 0.5.
            unit.Hp = unit.MaxHp / 2;
            // Long enough for the first second, in which the bar shows the health lost, to pass.
            Engine.Run(1.5f);
            var material = unit.GetComponentsInChildren<HpBarQuad>()[0].GetComponent<Renderer>().material;
            // Compared to three decimals.
            Assert.Equal(0.5f, material.GetFloat(Shader.PropertyToID("_Progress")), 3);
            // A _Separator of 1 means the weak unit's bar is drawn as one segment.
            Assert.Equal(1f, material.GetFloat(Shader.PropertyToID("_Separator")));
        }

        [Fact]
        public void AScaleButtonShrinksUnderThePointerAndReturnsToItsSize()
        {
            // No scene is loaded: the button is built on its own.
            Engine.Reset();
            GameObject button = null;
            Engine.Build(() =>
            {
                button = new GameObject("Button");
                button.transform.localScale = new Vector3(2, 2, 1);
                // The button is given an empty click event.
                button.AddComponent<ScaleButton>().ClickedEvent = new Button.ButtonClickedEvent();
            });
            // One frame runs before the pointer messages are sent.
            Engine.Frame(0.05f);
            // SendMessage calls OnMouseOver as the engine would. After 3 s the scale has eased to
            // 1.8, which is 0.9 of its starting 2.
            button.SendMessage("OnMouseOver");
            Engine.Run(3f);
            Assert.Equal(1.8f, button.transform.localScale.x, 1);
            // When the pointer leaves, the scale eases back to 2.
            button.SendMessage("OnMouseExit");
            Engine.Run(3f);
            Assert.Equal(2f, button.transform.localScale.x, 1);
        }

        [Fact]
        public void AMoveFlippedAtRandomMirrorsItsCurve()
        {
            Engine.Reset();
            ActionControllerDependency mover = null;
            Engine.Build(() =>
            {
                mover = new GameObject("Mover").AddComponent<ActionControllerDependency>();
                mover.isMoveFlag = mover.isRandomDirectionX = mover.isTimeScaleAddiction = true;
                // 0 at both ends, rising between them by its first key's tangent
                mover.moveCurvesX = new[] { new AnimationCurve(new Keyframe(0, 0, 0, 4), new Keyframe(1, 0)) };
                // Y and Z stay flat, so only X shows the flip.
                mover.moveCurvesY = mover.moveCurvesZ = new[] { new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 0)) };
            });
            // Eight objects moved at once, so that the random flip comes out both ways among them.
            var moved = Enumerable.Range(0, 8).Select(i => new GameObject("Moved " + i).transform).ToArray();
            foreach (var t in moved) mover.Play(t, null, new ActionControllerDependency.Dependencies { endPosition = Vector3.one });
            Engine.Run(0.5f, 0.1f);
            var xs = moved.Select(t => t.localPosition.x).ToArray();
            // Some objects went right and some went left.
            Assert.Contains(xs, x => x > 0.1f);
            Assert.Contains(xs, x => x < -0.1f);
            // All moved by the same amount, so the flip mirrors the curve without scaling it.
            Assert.All(xs, x => Assert.Equal(Math.Abs(xs[0]), Math.Abs(x), 3));
        }

        [Fact]
        public void ASaveFileLeftEmptyOrCutShortByAKilledAppLoadsAsTheDefaults()
        {
            var dataPath = Directory.CreateTempSubdirectory().FullName;
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataPath);
            // Runs Save's static constructor now, while the data path points at the empty
            // temporary folder.
            RuntimeHelpers.RunClassConstructor(typeof(Save).TypeHandle);
            // The private static Init is reached by reflection and called with no arguments, as if
            // the game were loading.
            var load = typeof(Save).GetMethod("Init", BindingFlags.NonPublic | BindingFlags.Static);
            // The inputs are an empty file and JSON cut off in the middle of a key name.
            foreach (var text in new[] { "", "{\"level\":3,\"lastLevel\":0,\"coin\":5,\"pts\":0,\"exp\":0.0,\"gameTime\":9.0,\"sound\":0.0,\"mus" })
            {
                File.WriteAllText(System.IO.Path.Combine(dataPath, "SaveData"), text);
                // Both inputs load as the defaults, in which the sound volume is 1.
                Assert.Equal(1f, ((Save)load.Invoke(null, null)).Sound);
            }
        }

        [Fact]
        public void RestartCountsDownInForRestartThenTheTestSceneWalksTheAgentOverItsBuiltGrid()
        {
            Battle();
            Click("Settings Button");
            Click("Settings/Restart Button");
            Engine.Run(1.5f);
            // The restart goes through the ForRestart scene; 1.5 s in, its countdown reads 28.
            Assert.Equal("ForRestart", SceneManager.GetActiveScene().name);
            Assert.Equal("28", TextOf("UI/Countdown"));

            Engine.Run(30f, 0.5f);
            // When the countdown is over, the Test scene is active.
            Assert.Equal("Test", SceneManager.GetActiveScene().name);
            var agent = Program.Find("Agent").transform;
            var goal = new Vector3(30.5f, 0, 138.6f);
            var before = Vector3.Distance(agent.position, goal);
            // 3 units a second (the test grid holds some 10,000 cells, each a collider the mouse's ray checks)
            Engine.Run(0.5f, 0.1f);
            // At 3 units a second, half a second should bring the agent 1.5 units closer to the
            // goal; the range of 1 to 1.7 allows for its start and its turns.
            Assert.InRange(before - Vector3.Distance(agent.position, goal), 1f, 1.7f);
            Assert.Empty(Engine.Errors);
        }
    }
}
