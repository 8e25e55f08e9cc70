/*
 * Tests small effect components: a hit spark and an animated object that remove themselves after
 * their clip, sprites that scale and fade, a blinking image, the background fade switch, the
 * board's shiver and jump, and the rope line from its weights to the player. Build creates a named
 * object inside one Host.Build call. The add callback puts components on the object before the
 * tested component is added, and the set callback then configures that component. Removal is
 * checked with == null, which Unity's Object makes true once an object is destroyed.
 */
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests {

    public class EffectTests : EngineTest {
        static T Build<T>(string name, System.Action<GameObject> add = null, System.Action<T> set = null) where T : Component {
            T component = null;
            Host.Build(() => {
                var go = new GameObject(name);
                add?.Invoke(go);
                component = go.AddComponent<T>();
                set?.Invoke(component);
            });
            return component;
        }

        static void Sprite(GameObject go) { go.AddComponent<SpriteRenderer>(); }

        [Fact]
        public void AHitSparkAndAnAnimatedObjectGoWhenTheirClipHasPlayed() {
            Host.Boot("Logo");
            Host.Step();
            // The spark is still there two steps before HitTime * 60 steps and gone two steps
            // later.
            var hit = Object.Instantiate(CommonObjects.GetResource("HitEffect"));
            // The board plays Show for 0.5, then End, whose entry sends DestroyObject, so the
            // board is gone 15 steps after the spark.
            var board = Build<AnimationObjectController>("Board", go => go.AddComponent<Animator>().runtimeAnimatorController =
                new RuntimeAnimatorController().State("Show", 0.5f).State("End", 1f, enter: a => Host.Event(a, "DestroyObject"))
                    .Transition("Show", "End", atEnd: true));
            Host.Step();
            Assert.Contains("07_KnockDown", Host.Played);
            Host.Step((int)(Prefabs.HitTime * 60) - 2);
            Assert.True(hit != null);
            Host.Step(2);
            Assert.True(hit == null);
            Assert.True(board != null);
            Host.Step(15);
            Assert.True(board == null);
        }

        [Fact]
        public void FadingSpritesGrowAndClearOverTheirTimeThenGo() {
            // The scale effect starts at scale 0. After 30 steps its scale is 1 and its alpha 0.5,
            // half way to the maximum of 2 and to clear.
            var scale = Build<ScaleChangeEffect>("Scale", Sprite, s => s.Set("_maxScale", 2f).Set("_canChangeScale", true));
            var still = Build<ScaleChangeEffect>("Still", Sprite);
            var fade = Build<FadeEffect>("Fade", Sprite).Set("_maxTime", 1f);
            // This object has no SpriteRenderer and is gone within the first 30 steps.
            var bare = Build<FadeEffect>("Bare").Set("_maxTime", 1f);
            Assert.Equal(0f, scale.transform.localScale.x);
            Host.Step(30);
            Assert.True(bare == null);
            Assert.Equal(1f, scale.transform.localScale.x, 1);
            Assert.Equal(0.5f, scale.GetComponent<SpriteRenderer>().color.a, 1);
            // Without _canChangeScale the scale stays 1, but the sprite still fades.
            Assert.Equal(new Vector3(1f, 1f, 1f), still.transform.localScale);
            Assert.Equal(0.5f, still.GetComponent<SpriteRenderer>().color.a, 1);
            Assert.Equal(0.5f, fade.GetComponent<SpriteRenderer>().color.a, 1);
            // At step 59 both effects still exist, and by step 63 all three are gone.
            Host.Step(28);
            Assert.True(scale != null && fade != null);
            Host.Step(4);
            Assert.True(scale == null && fade == null && still == null);
        }

        [Fact]
        public void TheImageBlinksEachIntervalAndTheBackgroundSwitchStartsItsFade() {
            var blink = Build<BlinkEffect>("Blink", go => go.AddComponent<Image>());
            blink.interval = 0.5f;
            var image = blink.GetComponent<Image>();
            var states = new System.Collections.Generic.List<bool>();
            // With a 0.5 interval, sampling every 30 steps finds the image off, then on, off and
            // on.
            for (int i = 0; i < 4; i++) {
                Host.Step(30);
                states.Add(image.enabled);
            }
            Assert.Equal(new[] { false, true, false, true }, states);

            var animator = Build<Animator>("Background");
            animator.runtimeAnimatorController = new RuntimeAnimatorController().State("Idle", 1f).State("FadeOut", 1f)
                .Transition("Idle", "FadeOut", trigger: "start");
            // The switch is given the animator. FafeOut is followed by the FadeOut state on the
            // next step, the state that the start trigger leads to.
            var background = Build<BackgroundFadeSwitch>("Switch").Set("_animator", animator);
            Host.Step();
            background.FafeOut();
            Host.Step();
            Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("FadeOut"));
        }

        [Fact]
        public void TheBoardShiversAndHopsAboutItsStartAndChangesItsSprite() {
            var board = Build<BoardAction>("Board", go => {
                Sprite(go);
                go.AddComponent<Animator>();
                go.transform.position = new Vector3(2f, 1f, 0f);
            });
            var animator = board.GetComponent<Animator>();
            Host.Step();
            // Each action runs for its frame count. Shiver moves x either side of 2 by less than
            // 0.3 and never moves y; Jump lifts y above 1.5 and never moves x. Both end at (2, 1)
            // with _state Stop.
            foreach (var (action, frames) in new[] { ("Shiver", 40), ("Jump", 15) }) {
                Host.Event(animator, "StartAction", action);
                float minX = 2f, maxX = 2f, maxY = 1f;
                for (int i = 0; i < frames; i++) {
                    Host.Step();
                    var p = board.transform.position;
                    minX = System.Math.Min(minX, p.x);
                    maxX = System.Math.Max(maxX, p.x);
                    maxY = System.Math.Max(maxY, p.y);
                }
                Assert.Equal(action == "Shiver", minX < 1.95f && maxX > 2.05f && maxX < 2.3f && maxY == 1f);
                Assert.Equal(action == "Jump", maxY > 1.5f && minX == 2f && maxX == 2f);
                Assert.Equal(new Vector3(2f, 1f, 0f), board.transform.position);
                Assert.Equal("Stop", Inspector.Get(board, "_state"));
            }
            // An unknown action name leaves _state at Stop.
            Host.Event(animator, "StartAction", "Spin");
            Assert.Equal("Stop", Inspector.Get(board, "_state"));
            Host.Event(animator, "ChangeSprite", "Board_2");
            Assert.Equal("Board_2", board.GetComponent<SpriteRenderer>().sprite.name);
        }

        [Fact]
        public void TheRopeRunsThroughItsWeightsToThePlayerAndIsHiddenWhenHeDies() {
            Player player = null;
            LineController line = null;
            var weights = new Rigidbody2D[3];
            Host.Build(() => {
                var go = new GameObject(Constants.PLAYER_OBJECT_NAME);
                go.AddComponent<Rigidbody2D>();
                player = go.AddComponent<Player>();
                player.enabled = false;
                var anchor = new GameObject("LineAnchor");
                anchor.transform.SetParent(go.transform);
                anchor.transform.position = new Vector3(0.5f, 1f, 0f);
                for (int i = 0; i < weights.Length; i++) {
                    weights[i] = new GameObject("Weight_" + i).AddComponent<Rigidbody2D>();
                    weights[i].transform.position = new Vector3(4f - i, 3f, 0f);
                }
                // Only the last weight has a spring joint, and after a step its connected body is
                // the player's Rigid.
                weights[2].gameObject.AddComponent<SpringJoint2D>();
                var rope = new GameObject("Line");
                rope.transform.position = new Vector3(5f, 3f, 0f);
                rope.AddComponent<LineRenderer>();
                line = rope.AddComponent<LineController>();
                line._center = System.Array.ConvertAll(weights, w => w.gameObject);
            });
            weights[0].velocity = new Vector2(10f, -5f);
            weights[1].velocity = new Vector2(-2f, 0.1f);
            Host.Step();
            // Weight 0's velocity of (10, -5) reads (3, -0.3) after a step, while weight 1 keeps
            // (-2, 0.1).
            Assert.Equal(new Vector2(3f, -0.3f), weights[0].velocity);
            Assert.Equal(new Vector2(-2f, 0.1f), weights[1].velocity);
            Assert.Same(player.Rigid, weights[2].GetComponent<SpringJoint2D>().connectedBody);
            var renderer = line.GetComponent<LineRenderer>();
            var points = (Vector3[])Inspector.Get(renderer, "positions");
            // The x values run from the Line object at 5, through each weight in order, to the
            // anchor at 0.5.
            Assert.Equal(new[] { 5f, weights[0].transform.position.x, 3f, 2f, 0.5f }, System.Array.ConvertAll(points, p => p.x));
            // Once the player is dead the renderer is hidden and point 2 still reads 3, although
            // weight 1 was moved to 0.
            player.IsDead = true;
            weights[1].transform.position = Vector3.zero;
            Host.Step();
            Assert.False(renderer.enabled);
            Assert.Equal(3f, ((Vector3[])Inspector.Get(renderer, "positions"))[2].x);
        }
    }
}
