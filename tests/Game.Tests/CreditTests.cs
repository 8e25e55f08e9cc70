/*
 * Tests the credits scenes: the staff names shown while the credit BGM plays, the character
 * walking across, leaving on X or pad button 0, and the CreditCharacter's run through its clips.
 * Load boots from Logo, builds a Manager and sets its Round before loading the scene, so the scene
 * starts with that round. IsName compares the current state of animator layer 0 with a name.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests {

    public class CreditTests : EngineTest {
        static Animator CharacterAnimator { get { return GameObject.Find("CreditCharacter").GetComponent<Animator>(); } }
        static Text PersonText { get { return GameObject.Find("CreditPerson").GetComponent<Text>(); } }

        static void Load(string scene, int round) {
            Host.Boot("Logo");
            Host.Step();
            Host.Build(() => Scenes.Manager());
            Manager.Instance.Round = round;
            SceneManager.LoadScene(scene);
            Host.Step(2);
        }

        static bool IsName(Animator animator, string name) { return animator.GetCurrentAnimatorStateInfo(0).IsName(name); }

        [Fact]
        public void TheCharactersWalkAcrossWhileTheStaffAreNamedAndTheLastOneEndsTheCredits() {
            Load("Finish", 0);
            Assert.Equal("21_Koganetan_BGM", Host.Played.Last());
            var character = GameObject.Find("CreditCharacter").transform;
            var shown = new List<string>();
            var x = new List<float>();
            // X is pressed every ten steps. The loop records each new person text and the
            // character's x, and ends when the BGM stops or after 200 samples.
            while (SoundManager.Instance.IsPlayBGM() && x.Count < 200) {
                Host.Press(KeyCode.X);
                Host.Step(10);
                if (shown.LastOrDefault() != PersonText.text) shown.Add(PersonText.text);
                x.Add(character.position.x);
                if (x.Count == 40) Assert.True(IsName(CharacterAnimator, "Police_C"));
            }
            // The expected texts start with an empty one, then every person but the last with
            // spaces between position and name, and the last with none.
            Assert.Equal(Enumerable.Range(1, Scenes.CreditPersons - 1).Select(i => $"Position {i}     Name {i}").Prepend("")
                .Append($"Position {Scenes.CreditPersons}Name {Scenes.CreditPersons}"), shown);
            Assert.Equal(Scenes.CreditPersons - 1, GameObject.Find("CreditPerson").GetComponent<CreditPerson>().Index);
            // The character is at 0 on sample 10, between 8 and 9.5 on sample 12, and moving left
            // after that.
            Assert.Equal(0f, x[10]);
            Assert.InRange(x[12], 8f, 9.5f);
            Assert.True(x[12] > x[13] && x[13] > x[14]);
            StepTo("NextStage", 60);
        }

        [Fact]
        public void PunchOrXLeavesOnlyAfterTheWaitAndWhenARoundIsPlayed() {
            Host.Platform(RuntimePlatform.WindowsPlayer);
            Load("Finish_Secret", 1);
            // Round 1 is set. X pressed at the start does not stop the BGM even 120 steps later,
            // but pad button 0 on Windows then stops it.
            Host.Press(KeyCode.X);
            Host.Step(120);
            Assert.True(SoundManager.Instance.IsPlayBGM());
            Host.Press("joystick button 0");
            Host.Step();
            Assert.False(SoundManager.Instance.IsPlayBGM());
            StepTo("NextStage", 60);
        }

        [Fact]
        public void WalkersCrossInFourSecondsTheOthersPlayTheirClipInPlaceAndTheLastStops() {
            CreditCharacter character = null;
            Host.Build(() => character = Scenes.Character());
            Host.Step();
            character.AnimationStart();
            var animator = character.GetComponent<Animator>();
            var seen = new List<string>();
            var frames = new List<int>();
            for (int i = 0; i < 2500; i++) {
                Host.Step();
                // On each step the current state is matched against the CreditCharacters names or
                // End, and each change records the name and step.
                var name = Scenes.CreditCharacters.FirstOrDefault(n => IsName(animator, n)) ?? (IsName(animator, "End") ? "End" : null);
                if (name != null && seen.LastOrDefault() != name) {
                    seen.Add(name);
                    frames.Add(i);
                    // At each new clip the character stands at its start, x 9.4 to 9.5, or near
                    // -9.5 once End is reached.
                    Assert.InRange(character.transform.position.x, name == "End" ? -9.6f : 9.4f, name == "End" ? -9.4f : 9.5f);
                    if (name == "Arabashiri" || name == "Zetsubi") Assert.False(animator.applyRootMotion);
                    if (name == "Tsuwabuki") Assert.True(animator.applyRootMotion);
                    if (name == "Kogane") Assert.Equal(-3f, character.transform.position.y);
                }
            }
            Assert.Equal(Scenes.CreditCharacters.Append("End"), seen);
            // The first clip lasts 238 to 245 steps and the clip before the last 120 to 123 steps.
            Assert.InRange(frames[1] - frames[0], 238, 245);
            Assert.InRange(frames[7] - frames[6], 120, 123);
            float x = character.transform.position.x;
            // After End the character stays put.
            Host.Step(10);
            Assert.Equal(x, character.transform.position.x);
        }
    }
}
