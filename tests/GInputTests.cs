using System.Collections.Generic;
using GraphoGame.sound;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GInputTests
{
    [Fact]
    public void EscapeGoesToNewestHandlerFirstAndStopsWhenHandled()
    {
        EngineHost.Reset();
        GInput.inputEnabled = true;
        new GameObject("Input").AddComponent<GInput>();
        var calls = new List<string>();
        System.Func<bool> first = () => { calls.Add("first"); return true; };
        System.Func<bool> second = () => { calls.Add("second"); return false; };
        System.Func<bool> third = () => { calls.Add("third"); return true; };
        GInput.OnEscapePressedEvent += first;
        GInput.OnEscapePressedEvent += second;
        GInput.OnEscapePressedEvent += third;
        try
        {
            EngineHost.PressKey(KeyCode.Escape);
            EngineHost.Frame();
            Assert.Equal(new[] { "third" }, calls);

            GInput.OnEscapePressedEvent -= third;
            EngineHost.PressKey(KeyCode.Escape);
            EngineHost.Frame();
            Assert.Equal(new[] { "third", "second", "first" }, calls);

            GInput.inputEnabled = false;
            EngineHost.PressKey(KeyCode.Escape);
            EngineHost.Frame();
            Assert.Equal(3, calls.Count);
        }
        finally
        {
            GInput.inputEnabled = true;
            GInput.OnEscapePressedEvent -= first;
            GInput.OnEscapePressedEvent -= second;
        }
    }

    [Fact]
    public void ClickOnEscClicksItsButtonOnlyWhileEnabled()
    {
        EngineHost.Reset();
        GInput.inputEnabled = true;
        GameObject game = new GameObject("Game");
        game.AddComponent<GInput>();
        game.AddComponent<SoundEngine>();
        GameObject exit = new GameObject("Exit");
        Button button = exit.AddComponent<Button>();
        exit.AddComponent<ClickOnEsc>();
        int clicks = 0;
        button.onClick.AddListener(() => clicks++);

        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.Frame();
        Assert.Equal(1, clicks);

        exit.SetActive(false);
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.Frame();
        Assert.Equal(1, clicks);
        Object.DestroyImmediate(exit);
    }
}
