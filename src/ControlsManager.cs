using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns a keyboard and mouse, or a game controller, into the game's actions. It is a plain class:
/// PlayerController creates it in Awake, and every other script reads it through
/// PlayerController.controls. The bindings are chosen once, in Init, in one table.
/// </summary>
public class ControlsManager
{
    public enum ButtonType
    {
        Horizontal, Vertical, Aim, Shoot, Dash, Cancel, Pause, Sword, MouseX, MouseY
    }

    public enum InputDevice
    {
        keyboard, controller
    }

    /// <summary>
    /// Inside this a stick counts as resting: it reads 0 and does not count as controller use.
    /// </summary>
    private const float stickDeadZone = 0.2f;
    /// <summary>
    /// The same 0.1 that PlayerController compares the triggers with.
    /// </summary>
    private const float triggerDeadZone = 0.1f;

    /// <summary>
    /// One row of the table: the keys or mouse buttons, the controller button and the controller
    /// axis that feed one action. KeyCode.None and a null axis mean "not bound".
    /// </summary>
    private class Binding
    {
        /// <summary>
        /// Held, it gives -1 on a keyboard axis (Horizontal, Vertical).
        /// </summary>
        public readonly KeyCode negativeKey;
        /// <summary>
        /// Held, it gives +1 on a keyboard axis; for the other actions it is the key or mouse
        /// button itself.
        /// </summary>
        public readonly KeyCode key;
        public readonly KeyCode controllerButton;
        public readonly string controllerAxis;
        public readonly float deadZone;

        /// <summary>
        /// The axis counts as a held button beyond its dead zone. Whether it was held is sampled
        /// once a frame, the first time it is read, so the press and the release of a trigger can
        /// be told apart.
        /// </summary>
        public float sampledAt = -1f;
        public bool axisHeld;
        public bool axisHeldBefore;

        public Binding(KeyCode negativeKey, KeyCode key, KeyCode controllerButton, string controllerAxis, float deadZone)
        {
            this.negativeKey = negativeKey;
            this.key = key;
            this.controllerButton = controllerButton;
            this.controllerAxis = controllerAxis;
            this.deadZone = deadZone;
        }
    }

    private Dictionary<ButtonType, Binding> bindings;

    private InputDevice recentDevice = InputDevice.keyboard;

    private Vector3 lastMousePosition;

    /// <summary>
    /// The device used last; it starts on the keyboard.
    /// </summary>
    public InputDevice RecentDevice
    {
        get { return recentDevice; }
    }

    public void Init()
    {
        // Keyboard and mouse: W A S D walk, the right mouse button aims, the left one charges and
        // throws on release, Space dashes, E calls the boomerang back, F picks up or drops a sword,
        // Escape pauses.
        // Controller: the left stick walks, the right stick aims, the left trigger aims, the right
        // trigger charges and throws on release, A (button 0) dashes, B (button 1) calls the
        // boomerang back, X (button 2) picks up or drops a sword, Start (button 7) pauses. Stick
        // axes read +1 right and up.
        bindings = new Dictionary<ButtonType, Binding>
        {
            //                                    keyboard and mouse                controller
            //                                    negative       positive/key       button                    axis              dead zone
            { ButtonType.Horizontal, new Binding(KeyCode.A,     KeyCode.D,         KeyCode.None,             "Left Stick X",   stickDeadZone) },
            { ButtonType.Vertical,   new Binding(KeyCode.S,     KeyCode.W,         KeyCode.None,             "Left Stick Y",   stickDeadZone) },
            { ButtonType.Aim,        new Binding(KeyCode.None,  KeyCode.Mouse1,    KeyCode.None,             "Left Trigger",   triggerDeadZone) },
            { ButtonType.Shoot,      new Binding(KeyCode.None,  KeyCode.Mouse0,    KeyCode.None,             "Right Trigger",  triggerDeadZone) },
            { ButtonType.Dash,       new Binding(KeyCode.None,  KeyCode.Space,     KeyCode.JoystickButton0,  null,             0f) },
            { ButtonType.Cancel,     new Binding(KeyCode.None,  KeyCode.E,         KeyCode.JoystickButton1,  null,             0f) },
            { ButtonType.Sword,      new Binding(KeyCode.None,  KeyCode.F,         KeyCode.JoystickButton2,  null,             0f) },
            { ButtonType.Pause,      new Binding(KeyCode.None,  KeyCode.Escape,    KeyCode.JoystickButton7,  null,             0f) },
            { ButtonType.MouseX,     new Binding(KeyCode.None,  KeyCode.None,      KeyCode.None,             "Right Stick X",  stickDeadZone) },
            { ButtonType.MouseY,     new Binding(KeyCode.None,  KeyCode.None,      KeyCode.None,             "Right Stick Y",  stickDeadZone) },
        };
        recentDevice = InputDevice.keyboard;
        lastMousePosition = Input.mousePosition;
    }

    /// <summary>
    /// Called at the start of each playing frame. Any bound key or mouse button, or the mouse
    /// moving, is keyboard use; a bound controller button, or an axis beyond its dead zone, is
    /// controller use. Use of the other device alone switches to it; if both are used in the same
    /// frame, the device stays as it is.
    /// </summary>
    public void updateRecentInputDevice()
    {
        Vector3 mousePosition = Input.mousePosition;
        bool keyboardUsed = mousePosition != lastMousePosition;
        lastMousePosition = mousePosition;
        bool controllerUsed = false;

        foreach (Binding binding in bindings.Values)
        {
            if (used(binding.negativeKey) || used(binding.key))
            {
                keyboardUsed = true;
            }
            if (used(binding.controllerButton) || Mathf.Abs(readAxis(binding)) > 0f)
            {
                controllerUsed = true;
            }
        }

        if (recentDevice.Equals(InputDevice.keyboard) && controllerUsed && !keyboardUsed)
        {
            recentDevice = InputDevice.controller;
        }
        else if (recentDevice.Equals(InputDevice.controller) && keyboardUsed && !controllerUsed)
        {
            recentDevice = InputDevice.keyboard;
        }
    }

    /// <summary>
    /// -1..1 for the sticks and walking keys (+1 right and up), 0..1 for the triggers. A held key
    /// or button reads 1 (or -1), and where keys and an axis feed the same action the larger one
    /// wins.
    /// </summary>
    public float GetAxis(ButtonType type)
    {
        Binding binding = bindings[type];
        float keys = 0f;
        if (held(binding.negativeKey))
        {
            keys -= 1f;
        }
        if (held(binding.key) || held(binding.controllerButton))
        {
            keys += 1f;
        }
        float axis = readAxis(binding);
        return Mathf.Abs(axis) > Mathf.Abs(keys) ? axis : keys;
    }

    /// <summary>
    /// True while a bound key or button is held, or the bound axis is beyond its dead zone.
    /// </summary>
    public bool GetButton(ButtonType type)
    {
        Binding binding = bindings[type];
        if (held(binding.negativeKey) || held(binding.key) || held(binding.controllerButton))
        {
            return true;
        }
        sampleAxis(binding);
        return binding.axisHeld;
    }

    /// <summary>
    /// True in the frame a bound key or button goes down, or the bound axis leaves its dead zone.
    /// </summary>
    public bool GetButtonDown(ButtonType type)
    {
        Binding binding = bindings[type];
        if (down(binding.negativeKey) || down(binding.key) || down(binding.controllerButton))
        {
            return true;
        }
        sampleAxis(binding);
        return binding.axisHeld && !binding.axisHeldBefore;
    }

    /// <summary>
    /// True in the frame a bound key or button is released, or the bound axis returns into its
    /// dead zone.
    /// </summary>
    public bool GetButtonUp(ButtonType type)
    {
        Binding binding = bindings[type];
        if (up(binding.negativeKey) || up(binding.key) || up(binding.controllerButton))
        {
            return true;
        }
        sampleAxis(binding);
        return !binding.axisHeld && binding.axisHeldBefore;
    }

    /// <summary>
    /// The bound axis clamped to -1..1, or 0 inside its dead zone or when none is bound.
    /// </summary>
    private static float readAxis(Binding binding)
    {
        if (binding.controllerAxis == null)
        {
            return 0f;
        }
        float value = Mathf.Clamp(Input.GetAxisRaw(binding.controllerAxis), -1f, 1f);
        return Mathf.Abs(value) > binding.deadZone ? value : 0f;
    }

    /// <summary>
    /// Takes this frame's sample of the axis, once a frame (frames are told apart by
    /// Time.unscaledTime), keeping the previous sample for the press and release checks.
    /// </summary>
    private static void sampleAxis(Binding binding)
    {
        if (binding.controllerAxis == null)
        {
            return;
        }
        float now = Time.unscaledTime;
        if (now == binding.sampledAt)
        {
            return;
        }
        binding.sampledAt = now;
        binding.axisHeldBefore = binding.axisHeld;
        binding.axisHeld = Mathf.Abs(readAxis(binding)) > 0f;
    }

    private static bool held(KeyCode key)
    {
        return key != KeyCode.None && Input.GetKey(key);
    }

    private static bool down(KeyCode key)
    {
        return key != KeyCode.None && Input.GetKeyDown(key);
    }

    private static bool up(KeyCode key)
    {
        return key != KeyCode.None && Input.GetKeyUp(key);
    }

    private static bool used(KeyCode key)
    {
        return held(key) || down(key);
    }
}
