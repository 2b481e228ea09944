/*
 * Checks the desk props, the music and the sound effects by driving a new run through
 * PlayerHarness and then reading Unity components directly. Each test begins with Play(NewRun),
 * which resets the data folder, so no test sees another's progress; later Continue calls keep the
 * same player and scene. Music and Effects return the SoundManager's two audio sources, and State
 * returns the current state name of a named object's Animator. Sound checks read the name and
 * volume of the last one-shot clip that a source recorded.
 */
using System;
using System.Linq;
using AnimScripts;
using CardSystem;
using GridSystem;
using Managers;
using Player;
using Props;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>The desk props, the music and the sound effects.</summary>
    public class PropsSoundTests
    {
        private static AudioSource Music => SoundManager.Instance.GetComponent<AudioSource>();

        /// <summary>
        /// Effects reads the SoundManager's field named sfxSource by name through Kit.Get, not
        /// through a public member.
        /// </summary>
        private static AudioSource Effects => Kit.Get<AudioSource>(SoundManager.Instance, "sfxSource");

        /// <summary>
        /// GameObject.Find takes a plain name or a hierarchy path, as the chair check below uses;
        /// with no match it returns null and GetComponent throws.
        /// </summary>
        private static string State(string prop) => GameObject.Find(prop).GetComponent<Animator>().CurrentState;

        [Fact]
        public void ClickingThePhonePlaysTheNextTrackAndPaintsItsScreen()
        {
            PlayerHarness.Play(PlayerHarness.NewRun);
            // Single throws unless exactly one Phone exists; the screen colour comes from its
            // Image field named panel.
            var screen = Kit.Get<Image>(Object.FindObjectsOfType<Phone>().Single(), "panel");
            // Both values are read before the click: the clip is compared by reference, and the
            // colour is a struct, so it keeps the old value.
            var (track, colour) = (Music.clip, screen.color);

            var output = PlayerHarness.Continue(new[] { "click Phone" });

            Assert.DoesNotContain("error:", output);
            Assert.NotEqual(track, Music.clip);
            Assert.True(Music.isPlaying);
            Assert.NotEqual(colour, screen.color);
            Assert.Equal("PhoneClick", Effects.LastOneShot.name);
        }

        [Fact]
        public void ATrackEndsAndTheNextPlaysAndACardPlayAndItsFoldInAreHeardAtMasterTimesEffectsVolume()
        {
            PlayerHarness.Play(PlayerHarness.NewRun);
            var track = Music.clip;
            // The wait takes whole seconds, so the rest of the track plus half a second is rounded
            // up: a 120 s clip at 10.3 s gives 110.2, so the command is wait 111.
            PlayerHarness.Continue(new[] { $"wait {(int)Math.Ceiling(track.length - Music.time + 0.5f)}" });
            // The transition: a pause before the next track.
            Assert.Equal(track, Music.clip);
            Assert.False(Music.isPlaying);
            PlayerHarness.Continue(new[] { "wait 2" });
            Assert.NotEqual(track, Music.clip);
            Assert.True(Music.isPlaying);

            PlayerHarness.Continue(new[] { "key MainInputs.Pause", "click Settings", "set Volume 0.8", "click Back",
                "click Continue" });
            var free = MapManager.Instance.GridMap.GetFreeTileAreas(Vector2Int.one).First();
            var house = HandManager.Instance.Hand.First(c => c.GetId() == 1001);
            PlayerHarness.Continue(new[] { PlayerHarness.Click(house), $"tile {free.x} {free.y}" });
            Assert.Equal("PlayCard", Effects.LastOneShot.name);
            // The expected 0.4 is the 0.8 master volume set above times the 0.5 level of the
            // untouched effects setting; the music below checks the same product with its own
            // level.
            Assert.Equal(0.8f * 0.5f, Effects.LastOneShotVolume, 4);
            Assert.Equal(0.8f * 0.5f, Music.volume, 4);

            // The house's part folds in with a pitched sound from the pooled sources.
            PlayerHarness.Continue(new[] { "wait 1" });
            // Inactive children are searched too, and Single fails if no pooled source, or more
            // than one, last played FoldIn.
            var foldIn = SoundManager.Instance.GetComponentsInChildren<AudioSource>(true)
                .Single(s => s.LastOneShot != null && s.LastOneShot.name == "FoldIn");
            // The heard loudness is the source volume times the one-shot scale, so only their
            // product must equal 0.4.
            Assert.Equal(0.8f * 0.5f, foldIn.volume * foldIn.LastOneShotVolume, 4);
        }

        [Fact]
        public void TheCookieIsBittenInThreeStagesAndComesBackAfterItsCountTime()
        {
            PlayerHarness.Play(PlayerHarness.NewRun);
            PlayerHarness.Continue(new[] { "click Cookie", "click Cookie" });
            Assert.Equal("State2", State("Cookie"));
            PlayerHarness.Continue(new[] { "click Cookie", "wait 4" });
            Assert.Equal("State3", State("Cookie"));
            // Crumbs at the pointer on each click, and at the cookie on each bite.
            var crumbs = Object.FindObjectsOfType<ParticleSystem>().Where(p => p.name == "Crumbs(Clone)").ToList();
            var cookie = Object.FindObjectsOfType<MainPropLinearProgress>().Single().particleSpawnPoint.transform.position;
            // Three clicks each leave crumbs at the pointer and at the cookie: 3 × 2 = 6.
            Assert.Equal(6, crumbs.Count);
            Assert.Equal(3, crumbs.Count(p => p.transform.position == cookie));

            // One more second, five after the third bite, brings the cookie back to its start
            // state.
            PlayerHarness.Continue(new[] { "wait 1" });
            Assert.Equal("StartState", State("Cookie"));
            PlayerHarness.Continue(new[] { "click Cookie" });
            Assert.Equal("State1", State("Cookie"));
        }

        [Fact]
        public void AChairCyclesItsTwoStatesAndTheSnowGlobeSnowsOnAClickAndFollowsNegativeElectricity()
        {
            PlayerHarness.Play(PlayerHarness.NewRun);
            // A chair steps to State1, State2, then back to State1.
            foreach (var state in new[] { "State1", "State2", "State1" })
            {
                PlayerHarness.Continue(new[] { "click PropsParent/Chair#1" });
                Assert.Equal(state, State("MapManager/PropsParent/Chair"));
            }

            PlayerHarness.Continue(new[] { "click SnowGlobe" });
            // The counts are compared in the child order GetComponentsInChildren returns.
            Assert.Equal(new[] { 275, 300 }, Object.FindObjectsOfType<SnowGlobeProp>().Single().GetComponentsInChildren<ParticleSystem>()
                .Select(p => p.EmittedCount));

            // The snow globe's glass: State2 while the electricity is below zero.
            Assert.Equal("State1", State("Glass"));
            // Adding minus the current amount minus one leaves exactly -1: at 12 the command is
            // add ele -13. Adding 1 then gives 0, which is not below zero.
            var electricity = ResourceManager.Instance.Resources.electricity;
            PlayerHarness.Continue(PlayerHarness.TypeInConsole($"add ele {-electricity - 1}"));
            Assert.Equal("State2", State("Glass"));
            PlayerHarness.Continue(PlayerHarness.TypeInConsole("add ele 1"));
            Assert.Equal("State1", State("Glass"));
        }

        [Fact]
        public void AnEffectsVolumeChangeReachesTheLoopingSources()
        {
            PlayerHarness.Play(PlayerHarness.NewRun);
            // A looping sound, as an animated prefab adds it.
            var loop = new GameObject("Loop").AddComponent<AnimLoopSoundHandler>().GetComponent<AudioSource>();
            // Its own first reading, a second after it starts, comes before the change.
            PlayerHarness.Continue(new[] { "wait 2", "key MainInputs.Pause", "click Settings", "set Sfx 0.3" });
            // 0.3 from the slider times the default master level of 0.5.
            Assert.Equal(0.3f * 0.5f, loop.volume, 4);
        }
    }
}
