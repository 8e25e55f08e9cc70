/*
 * Checks small shared helpers. These are the CommonObjects prefab lookup after booting the "Logo"
 * scene, CharacterManager finding its children by name once started, Common.CreateArray filling an
 * array with one value, and Common.GetMembers reflecting over a type while it logs to the console
 * error stream. Private state is read through Inspector.Get.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests {

    public class HelperTests : EngineTest {
        [Fact]
        public void CommonObjectsKeepsTheTenPrefabsByNameAndLoadsTheRestEachTime() {
            Host.Boot("Logo");
            Host.Step();
            // Reads the private "_resources" dictionary, which holds ten prefabs right after boot.
            var cached = (Dictionary<string, GameObject>)Inspector.Get(CommonObjects.Instance, "_resources");
            Assert.Equal(10, cached.Count);
            Assert.Same(Resources.Load<GameObject>("Prefab/HitEffect"), CommonObjects.GetResource("HitEffect"));
            Assert.Same(Resources.Load<GameObject>("Prefab/ReadyMessage"), CommonObjects.GetResource("ReadyMessage"));
            Prefabs.Stage();
            // DiedText is looked up after Prefabs.Stage, and the same object Resources.Load gives
            // comes back.
            Assert.Same(Resources.Load<GameObject>("Prefab/DiedText"), CommonObjects.GetResource("DiedText"));
            Assert.Null(CommonObjects.GetResource("Nothing"));
            // Neither the load of a prefab outside the cache nor the miss on "Nothing" adds to the
            // dictionary.
            Assert.Equal(10, cached.Count);
        }

        [Fact]
        public void CharacterManagerFindsItsChildrenByNameOnceStarted() {
            CharacterManager manager = null;
            Host.Build(() => {
                manager = new GameObject("Characters").AddComponent<CharacterManager>();
                foreach (var name in new[] { "Kogane", "Police" })
                    new GameObject(name).transform.SetParent(manager.transform);
                // A second CharacterManager on "Other" is gone after the first frame, so only one
                // survives.
                new GameObject("Other").AddComponent<CharacterManager>();
            });
            // Before the first Step the children haven't been found yet, so the lookup returns
            // null.
            Assert.Null(manager.GetCharacter("Kogane"));
            Host.Step();
            Assert.Same(GameObject.Find("Kogane"), manager.GetCharacter("Kogane"));
            Assert.Same(GameObject.Find("Police"), CharacterManager.Instance.GetCharacter("Police"));
            // The manager's own object is not among the characters it finds.
            Assert.Null(manager.GetCharacter("Characters"));
            Assert.Null(GameObject.Find("Other"));
        }

        [Fact]
        public void CreateArrayRepeatsTheValueAndGetMembersLogsTheFields() {
            Assert.Equal(new[] { 1.5f, 1.5f, 1.5f }, Common.CreateArray(3, 1.5f));
            Assert.Empty(Common.CreateArray(0, KeyCode.X));
            // A negative count throws OverflowException.
            Assert.Throws<OverflowException>(() => Common.CreateArray(-1, 0));

            var log = new StringWriter();
            var error = Console.Error;
            // GetMembers writes to Console.Error, so the stream is swapped for a StringWriter and
            // put back in finally even if the call throws.
            Console.SetError(log);
            System.Reflection.MemberInfo[] members;
            try {
                members = Common.GetMembers(null, typeof(CreditPerson));
            } finally {
                Console.SetError(error);
            }
            // The members include In but not the inherited GetComponent.
            Assert.Contains(members, m => m.Name == "In");
            Assert.DoesNotContain(members, m => m.Name == "GetComponent");
            var lines = log.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
            // The log holds the member count and then just the four private fields by name,
            // although the members also include In.
            Assert.Equal(new[] { "Members length : " + members.Length, "Name : _persons", "Name : _index", "Name : _text", "Name : _animator" }, lines);
        }
    }
}
