/*
 * Checks that the game's escape input goes to the most recently added handler first and that the
 * chain stops at the first handler returning true. Input is ignored when GInput.inputEnabled is
 * false. A scene's escape button that is hidden does not react to escape.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static TestWorld;

public class GInputTests
{
    [Fact]
    public void EscapeGoesToNewestHandlerFirstAndStopsWhenHandled()
    {
        Reset();
        StartGame();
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
            // third was added last and returns true, so second and first never run.
            Assert.Equal(new[] { "third" }, calls);

            GInput.OnEscapePressedEvent -= third;
            EngineHost.PressKey(KeyCode.Escape);
            EngineHost.Frame();
            // second returns false, so escape goes on to first, which returns true.
            Assert.Equal(new[] { "third", "second", "first" }, calls);

            GInput.inputEnabled = false;
            EngineHost.PressKey(KeyCode.Escape);
            EngineHost.Frame();
            // With input disabled, no handler runs and the count stays at 3.
            Assert.Equal(3, calls.Count);
        }
        finally
        {
            GInput.inputEnabled = true;
            GInput.OnEscapePressedEvent -= first;
            GInput.OnEscapePressedEvent -= second;
            EngineHost.Quit();
        }
    }

    [Fact]
    public void ClickOnEscIgnoresEscapeWhileItsButtonIsHidden()
    {
        Reset();
        StartGame();
        Do("load NewPlayer");
        // With the Exit button inactive, escape leaves the NewPlayer scene loaded.
        GameObject.Find("NewPlayer/Exit").SetActive(false);
        Do("key escape");
        Assert.Equal("NewPlayer", Scene);
        EngineHost.Quit();
    }
}
