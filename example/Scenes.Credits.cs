using System;
using System.Reflection;
using UnityEngine;

namespace Example {

    // The credits: the characters walk across one after another while the staff are named.
    public static partial class Scenes {
        // The characters in the order they come, as CreditCharacter numbers them.
        public static readonly string[] CreditCharacters = {
            "Police", "Police_C", "Police_R", "Police_R_C", "PoliceBoss", "PoliceBoss_R", "Arabashiri", "Zetsubi", "Tsuwabuki", "Matobai", "Kogane",
        };
        // Those who don't walk: their clip plays where they stand and tells its end.
        static readonly string[] Standing = { "Arabashiri", "Zetsubi" };
        public const int CreditPersons = 6;

        static void Credits() {
            var manager = new GameObject("CreditManager").AddComponent<CreditManager>();
            manager.Set("_waitTime", 2f).Set("_person", Person()).Set("_character", Character());
        }

        public static CreditCharacter Character() {
            var go = new GameObject("CreditCharacter");
            go.AddComponent<SpriteRenderer>();
            var controller = new RuntimeAnimatorController().State("Wait", 1f);
            string last = "Wait";
            foreach (var name in CreditCharacters) {
                controller.State(name, 2f).Transition(last, name, trigger: "next");
                last = name;
                if (Array.IndexOf(Standing, name) < 0) continue;
                last = name + "_End";
                controller.State(last, 0f, enter: a => Host.Event(a, "IsAnimationEnd")).Transition(name, last, atEnd: true);
            }
            controller.State("End", 1f).Transition(last, "End", trigger: "next");
            go.AddComponent<Animator>().runtimeAnimatorController = controller;
            return go.AddComponent<CreditCharacter>();
        }

        // The staff: each is named as the text fades in and the next comes as it fades out; the
        // last one's clip ends the credits. A clip's event near its end starts the clip's last part
        // ("_End").
        static Animator Person() {
            var go = Prefabs.UI("CreditPerson");
            var animator = go.AddComponent<Animator>();
            animator.runtimeAnimatorController = new RuntimeAnimatorController()
                .State("FullOut", 1f).State("FullOut_End", 0.5f, enter: a => Host.Event(a, "In"))
                .State("In", 0.5f).State("FullIn", 2f).State("FullIn_End", 0.5f, enter: a => Host.Event(a, "Out"))
                .State("Out", 0.5f)
                .Transition("FullOut", "FullOut_End", atEnd: true).Transition("FullOut_End", "In", trigger: "in")
                .Transition("In", "FullIn", atEnd: true).Transition("FullIn", "FullIn_End", atEnd: true)
                .Transition("FullIn_End", "Out", trigger: "out").Transition("Out", "FullOut", atEnd: true);
            var person = go.AddComponent<CreditPerson>();
            var type = typeof(CreditPerson).GetNestedType("Person", BindingFlags.NonPublic);
            var persons = Array.CreateInstance(type, CreditPersons);
            for (int i = 0; i < CreditPersons; i++) {
                object entry = Activator.CreateInstance(type);
                type.GetField("position").SetValue(entry, "Position " + (i + 1));
                type.GetField("name").SetValue(entry, "Name " + (i + 1));
                persons.SetValue(entry, i);
            }
            person.Set("_persons", persons);
            return animator;
        }
    }
}
