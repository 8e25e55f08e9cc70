/*
 * Builds the gamepad config screen as a grid of rows. Each row is an array of entries, and an
 * entry's row and column set its position. A row's index is the count of rows already in the list
 * when it is made, so rows must be built in order. Nine code rows come first, then the axis
 * toggle, the five threshold entries in one row, the window size with full screen, and Save with
 * Exit. The finished list becomes the ConfigInputModule's target list, and its order is the menu's
 * navigation order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Example {

    public static partial class Scenes {
        /// <summary>
        /// Row 10, column 3 sits at (750, -600).
        /// </summary>
        public const float ConfigRowHeight = 60f, ConfigColumnWidth = 250f;

        // The config screen: the pad's nine codes, the axis toggle, the five sensitivities with
        // their label, the window size and full screen, then Save and Exit, a row each, in the
        // menu that ConfigInputModule walks.
        static void GamepadConfig() {
            var menu = Events<ConfigInputModule>();
            var screen = new GameObject("KeyConfig");
            var config = screen.AddComponent<KeyConfig>();
            var rows = new List<GameObject[]>();

            var buttons = new GameObject("GamepadButton");
            buttons.transform.SetParent(screen.transform);
            var codes = new (string code, Action set)[] {
                (Constants.ANALOG_INPUT_X, config.SetXAxis), (Constants.ANALOG_INPUT_Y, config.SetYAxis),
                (Constants.PUNCH_BUTTON, config.SetPunch), (Constants.KICK_BUTTON, config.SetKick),
                (Constants.UP_BUTTON, config.SetUpArrow), (Constants.DOWN_BUTTON, config.SetDownArrow),
                (Constants.RIGHT_BUTTON, config.SetRightArrow), (Constants.LEFT_BUTTON, config.SetLetfArrow),
                (Constants.PAUSE_BUTTON, config.SetPause),
            };
            foreach (var (code, set) in codes) {
                // rows.Count is read before the Add, so the nine codes take rows 0 to 8.
                var entry = ConfigEntry(code, rows.Count, 0, set);
                entry.transform.SetParent(buttons.transform);
                rows.Add(new[] { entry });
            }

            // The lambda captures useAxis while it is still null. The Toggle is assigned on the
            // next line, before any submit can run. Each submit flips isOn and passes the new
            // state to UseAxis.
            Toggle useAxis = null;
            rows.Add(new[] { ConfigEntry("Use Axis", rows.Count, 0, () => config.UseAxis(useAxis.isOn = !useAxis.isOn)) });
            config.Set("_useAxis", useAxis = rows[rows.Count - 1][0].AddComponent<Toggle>());

            var thresholds = new Action[] { config.SetAxisThreshold_20, config.SetAxisThreshold_40, config.SetAxisThreshold_60, config.SetAxisThreshold_80, config.SetAxisThreshold_100 };
            var levels = new GameObject[thresholds.Length];
            // The labels count down while the thresholds go up. i = 0 gives "[5]" with the 20
            // threshold, and i = 4 gives "[1]" with the 100 threshold, in columns 0 to 4 of the
            // same row.
            for (int i = 0; i < thresholds.Length; i++) levels[i] = ConfigEntry("[" + (5 - i) + "]", rows.Count, i, thresholds[i]);
            rows.Add(levels);
            Prefabs.UI("ThresholdLabel").AddComponent<ThresholdLabel>().transform.SetParent(screen.transform);

            // The row index is read before the row is added, so the dropdown and FullScreen share
            // row 11.
            var window = WindowSizeList(rows.Count);
            Toggle fullScreen = null;
            // The lambda passes the opposite of the toggle's current state. It uses fullScreen,
            // which is assigned on the next line.
            rows.Add(new[] { window.gameObject, ConfigEntry("FullScreen", rows.Count, 1, () => window.ChangeFullScreen(!fullScreen.isOn)) });
            fullScreen = rows[rows.Count - 1][1].AddComponent<Toggle>();
            window.transform.SetParent(screen.transform);

            // Save is in column 0 and Exit in column 1 of the last row.
            rows.Add(new[] { ConfigEntry("Save", rows.Count, 0, config.Save), ConfigEntry("Exit", rows.Count, 1, config.Exit) });
            menu.targetList = rows.ConvertAll(row => new InputObject { objects = row });
        }

        // A menu entry of the config screen, tagged for the pointer.
        static GameObject ConfigEntry(string label, int row, int column, Action submit) {
            var entry = MenuButton.Create(label, new Vector2(ConfigColumnWidth * column, -ConfigRowHeight * row), submit);
            entry.tag = "InputObject";
            return entry;
        }

        // The window size dropdown showing its choice, with the template of its list, which opens
        // beside the menu.
        static WindowConfig WindowSizeList(int row) {
            var go = Prefabs.UI("WindowSize");
            go.tag = "InputObject";
            ((RectTransform)go.transform).anchoredPosition = new Vector2(0f, -ConfigRowHeight * row);
            ((RectTransform)go.transform).sizeDelta = new Vector2(240f, 50f);
            go.AddComponent<Highlight>();
            var dropdown = go.AddComponent<Dropdown>();
            // The dropdown writes its chosen option into the object's own Text.
            dropdown.captionText = go.GetComponent<Text>();
            var template = new GameObject("Template");
            // The template stays inactive. It is the hidden pattern that the dropdown builds its
            // list from, following the chain Template, Viewport, Content, Item.
            template.SetActive(false);
            dropdown.template = template.AddComponent<RectTransform>();
            template.transform.SetParent(go.transform);
            var viewport = new GameObject("Viewport");
            viewport.transform.SetParent(template.transform);
            var content = new GameObject("Content");
            content.transform.SetParent(viewport.transform);
            var item = Prefabs.UI("Item");
            item.tag = "InputObject";
            ((RectTransform)item.transform).anchoredPosition = new Vector2(ConfigColumnWidth * 2, 0f);
            ((RectTransform)item.transform).sizeDelta = new Vector2(240f, 50f);
            item.AddComponent<Toggle>();
            item.AddComponent<Highlight>();
            item.transform.SetParent(content.transform);
            // WindowConfig is added last, once the Dropdown it sits beside is fully set up.
            return go.AddComponent<WindowConfig>();
        }
    }
}
