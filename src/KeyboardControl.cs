/*
 * Builds an on-screen letter keyboard and forwards each key press as a character to a
 * caller-supplied handler. Initialize must run first, because it stores the handler that every
 * press and the erase and space callbacks invoke. Each key is a clone of a prototype whose button
 * carries its base character, so the display refresh and the press handler both read the character
 * back from the button and apply the shift state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Extensions;

public class KeyboardControl : MonoBehaviour
{
    public Container v_KeyPrototype;

    List<Container> Keys;

    public delegate void KeyHandler(char chr);

    KeyHandler keyPressed;

    bool shift;

    public static readonly char EraseChar = '?';

    public void Initialize(KeyHandler newPressed)
    {
        keyPressed = newPressed;
        // Keys are built only on the first call. Later calls just swap the handler and reset shift
        // to lowercase.
        if (Keys == null)
        {
            string[] keyboards = { "qwertyuiopü", "asdfghjklöä", "zxcvbnmß." };
            if (GameSettings.CurrentLanguage == GameSettings.eLanguages.German)
            {
                // For German the y and z keys swap places, giving the rows "qwertzuiopü" and
                // "yxcvbnmß.".
                keyboards[0] = keyboards[0].Replace("y", "z");
                keyboards[2] = keyboards[2].Replace("z", "y");
            }

            float wSmall = 26f;
            // Row 1 is shifted half a key right and one key down. Row 2 is shifted one key right
            // and two keys down, so its y is -52.
            Vector2[] forShift = {new Vector2(0, 0), new Vector2(wSmall / 2, -wSmall), new Vector2(wSmall, -wSmall * 2)};
            Keys = new List<Container>();
            for (int i = 0; i < 3; ++i)
            {
                for (int j = 0; j < keyboards[i].Length; ++j)
                {
                    Keys.Add(CreateKey(keyboards[i][j], forShift[i].x + wSmall * j, forShift[i].y));
                }
            }
            // With 11+11+9 keys, index 29 is 'ß'. It moves from x=208 to x=260, past the '.' key
            // at x=234.
            Keys[Keys.Count - 2].TranslateX(wSmall*2);

            v_KeyPrototype.Deactivate();
        }
        shift = false;
        UpdateKeys();
    }

    Container CreateKey(char chr, float x, float y)
    {
        Container key = Instantiate(v_KeyPrototype) as Container;
        key.transform.parent = transform;
        key.SetLocalPosition(x, y, 0);
        tk2dButton btn = key.GetComponent<tk2dButton>();
        btn.ButtonPressedEvent += OnKeyButtonPressed;
        btn.pCustomValue = chr;
        return key;
    }

    void UpdateKeys()
    {
        foreach (Container key in Keys)
        {
            char chr = (char) key.GetComponent<tk2dButton>().pCustomValue;
            if (char.IsLetter(chr))
                chr = shift ? char.ToUpperInvariant(chr) : char.ToLowerInvariant(chr);
            key.GetTextMesh(0).SetText(chr.ToString());
        }
    }

    public void OnKeyButtonPressed(tk2dButton btn)
    {
        char chr = (char) btn.pCustomValue;
        if (char.IsLetter(chr))
            chr = shift ? char.ToUpperInvariant(chr) : char.ToLowerInvariant(chr);
        keyPressed(chr);
    }

    #region Call-backs

    public void EventKeyShift()
    {
        shift = !shift;
        UpdateKeys();
    }

    public void EventKeyErase()
    {
        keyPressed(EraseChar);
    }

    public void EventKeySpace()
    {
        keyPressed(' ');
    }

    #endregion
}
