/*
 * Tests SoundManager against an AudioMixer stub that exposes the four volume parameter names.
 * Sound builds the manager and fills its fields by name: the mixer, plus SE, BGM and voice clip
 * lists whose clips last 1, 90 and 2 seconds. "both" appears in both the SE and the BGM lists.
 * Host.Played records each clip name as it starts, so the tests can check exactly which calls
 * produced sound. Other checks cover pause and stop per kind, clamped volumes, mute, and
 * self-destruction without a mixer.
 */
using Example;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

namespace Game.Tests {

    public class SoundTests : EngineTest {
        static readonly string[] Volumes = {
            SoundManager.SE_VOLUME_NAME, SoundManager.BGM_VOLUME_NAME, SoundManager.VOICE_VOLUME_NAME, SoundManager.MASTER_VOLUME_NAME,
        };

        /// <summary>
        /// Step once after building so the manager starts with its fields already set.
        /// </summary>
        static SoundManager Sound(AudioMixer mixer) {
            SoundManager sound = null;
            Host.Build(() => sound = new GameObject("SoundManager").AddComponent<SoundManager>()
                .Set("_mixer", mixer)
                .Set("_seData", Scenes.Sounds(new[] { "se", "both" }, 1f))
                .Set("_bgmData", Scenes.Sounds(new[] { "bgm1", "bgm2", "both" }, 90f))
                .Set("_voiceData", Scenes.Sounds(new[] { "voice" }, 2f)));
            Host.Step();
            return sound;
        }

        /// <summary>
        /// Reads a mixer parameter, and fails the test if the name is not exposed.
        /// </summary>
        static float Mixer(AudioMixer mixer, string name) {
            Assert.True(mixer.GetFloat(name, out var value));
            return value;
        }

        [Fact]
        public void EachKindPlaysPausesAndStops() {
            var sound = Sound(new AudioMixer(Volumes));
            sound.PlaySE("se");
            Assert.True(sound.IsPlaySE());
            // 61 frames are enough for the 1-second SE clip to finish.
            Host.Step(61);
            Assert.False(sound.IsPlaySE());

            sound.PlayBGM("bgm1");
            // The second PlayBGM replaces the first on the one BGM source.
            sound.PlayBGM("bgm2");
            Assert.Equal("bgm2", ((AudioSource)Inspector.Get(sound, "_bgmAudio")).clip.name);
            sound.PauseBGM();
            Assert.False(sound.IsPlayBGM());
            sound.UnPauseBGM();
            Assert.True(sound.IsPlayBGM());
            sound.StopBGM();
            Assert.False(sound.IsPlayBGM());

            sound.PlaySE("se");
            sound.PauseSE();
            Assert.False(sound.IsPlaySE());
            sound.UnPauseSE();
            sound.StopSE();
            Assert.False(sound.IsPlaySE());

            sound.PlayVoice("voice");
            var voice = (AudioSource)Inspector.Get(sound, "_voiceAudio");
            Assert.True(voice.isPlaying);
            sound.StopVoice();
            Assert.False(voice.isPlaying);
            // "voice" is not in the SE list and "none" is in no list, so neither call may play
            // anything. That leaves five names in Played.
            sound.PlaySE("voice");
            sound.PlayBGM("none");
            Assert.Equal(new[] { "se", "bgm1", "bgm2", "se", "voice" }, Host.Played);
            // "both" reports 1, not 90, so the SE list is searched first. "voice" gives 0 because
            // only the SE and BGM lists are searched.
            Assert.Equal(1f, sound.AudioLength("both"));
            Assert.Equal(90f, sound.AudioLength("bgm1"));
            Assert.Equal(0f, sound.AudioLength("voice"));
        }

        [Fact]
        public void VolumesClampAndMuteLeavesThemInTheMixer() {
            var mixer = new AudioMixer(Volumes);
            var sound = Sound(mixer);
            // Volumes are expected to clamp to -80..0: 25 reads back as 0 and -50... wait, -50
            // reads back as -80 only after the next settings; -10 reaches the mixer unchanged.
            sound.SEVolume = 25f;
            Assert.Equal(0f, sound.SEVolume);
            sound.SEVolume = -50f;
            Assert.Equal(-80f, sound.SEVolume);
            sound.SEVolume = -10f;
            Assert.Equal(-10f, Mixer(mixer, SoundManager.SE_VOLUME_NAME));
            sound.BGMVolume = 5f;
            Assert.Equal(0f, sound.BGMVolume);
            sound.BGMVolume = -90f;
            Assert.Equal(-80f, Mixer(mixer, SoundManager.BGM_VOLUME_NAME));
            sound.VoiceVolume = -90f;
            Assert.Equal(-80f, Mixer(mixer, SoundManager.VOICE_VOLUME_NAME));

            // Mute writes -80 to the master parameter only. A volume set while muted shows on the
            // property but reaches the mixer only when mute is lifted: -10 stays in the mixer
            // until then, and -20 arrives after.
            sound.Mute = true;
            Assert.Equal(-80f, Mixer(mixer, SoundManager.MASTER_VOLUME_NAME));
            sound.SEVolume = -20f;
            Assert.Equal(-20f, sound.SEVolume);
            Assert.Equal(-10f, Mixer(mixer, SoundManager.SE_VOLUME_NAME));
            sound.Mute = false;
            Assert.Equal(0f, Mixer(mixer, SoundManager.MASTER_VOLUME_NAME));
            Assert.Equal(-20f, Mixer(mixer, SoundManager.SE_VOLUME_NAME));
        }

        [Fact]
        public void WithoutAMixerItDestroysItself() {
            // With no mixer, the manager destroys itself; Unity's == null reports true for the
            // destroyed object.
            var sound = Sound(null);
            Host.Step();
            Assert.True(sound == null);
        }
    }
}
