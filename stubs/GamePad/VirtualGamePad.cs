// Stand-in for an Xbox-style gamepad, which these machines do not have. Loaded before Main
// through DOTNET_STARTUP_HOOKS, it plugs one virtual game controller into the SDL library that
// MonoGame uses, so GamePad.GetState(PlayerIndex.One) reports it connected. Its state comes from
// lines "<control> <value>" on standard input; rumble changes are printed as
// "rumble <low> <high>" on standard output.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;

/// <summary>
/// The entry point .NET calls for an assembly named in DOTNET_STARTUP_HOOKS.
/// </summary>
internal class StartupHook
{
    public static void Initialize()
    {
        VirtualGamePad.AttachWhenReady();
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                if (line.Trim().Length > 0 && !VirtualGamePad.Apply(line))
                    Console.Error.WriteLine("gamepad: cannot read \"" + line + "\"");
            }
        });
        reader.IsBackground = true;
        reader.Start();
    }
}

public static unsafe class VirtualGamePad
{
    const uint SDL_INIT_GAMECONTROLLER = 0x2000;
    const ushort SDL_JOYSTICK_TYPE_GAMECONTROLLER = 1;
    const int ButtonCount = 15, AxisCount = 6;

    // SDL_GameControllerButton and SDL_GameControllerAxis numbers.
    static readonly Dictionary<string, int> Buttons = new Dictionary<string, int>
    {
        { "A", 0 }, { "B", 1 }, { "X", 2 }, { "Y", 3 }, { "BACK", 4 }, { "START", 6 },
        { "LS", 7 }, { "RS", 8 }, { "LB", 9 }, { "RB", 10 },
        { "UP", 11 }, { "DOWN", 12 }, { "LEFT", 13 }, { "RIGHT", 14 }
    };
    static readonly Dictionary<string, int> Axes = new Dictionary<string, int>
    {
        { "LX", 0 }, { "LY", 1 }, { "RX", 2 }, { "RY", 3 }, { "LT", 4 }, { "RT", 5 }
    };

    [StructLayout(LayoutKind.Sequential)]
    struct SDL_VirtualJoystickDesc
    {
        public ushort version, type, naxes, nbuttons, nhats, vendor_id, product_id, padding;
        public uint button_mask, axis_mask;
        public IntPtr name, userdata, Update, SetPlayerIndex;
        public delegate* unmanaged[Cdecl]<IntPtr, ushort, ushort, int> Rumble;
        public IntPtr RumbleTriggers, SetLED, SendEffect;
    }

    static delegate* unmanaged[Cdecl]<uint, uint> SDL_WasInit;
    static delegate* unmanaged[Cdecl]<SDL_VirtualJoystickDesc*, int> SDL_JoystickAttachVirtualEx;
    static delegate* unmanaged[Cdecl]<int, IntPtr> SDL_JoystickOpen;
    static delegate* unmanaged[Cdecl]<IntPtr, int, byte, int> SDL_JoystickSetVirtualButton;
    static delegate* unmanaged[Cdecl]<IntPtr, int, short, int> SDL_JoystickSetVirtualAxis;
    static delegate* unmanaged[Cdecl]<IntPtr> SDL_GetError;

    static readonly object sync = new object();
    static IntPtr joystick;
    static readonly byte[] buttonState = new byte[ButtonCount];
    // Triggers rest at the bottom of SDL's axis range.
    static readonly short[] axisState = { 0, 0, 0, 0, short.MinValue, short.MinValue };
    static ushort lastLow, lastHigh;

    /// <summary>
    /// Loads the SDL library that MonoGame loads (the app folder's copy, else the system's) and,
    /// on a background thread, attaches the controller once SDL's game controller subsystem is up.
    /// </summary>
    public static void AttachWhenReady()
    {
        string bundled = Path.Combine(AppContext.BaseDirectory, "runtimes", "linux-x64", "native", "libSDL2-2.0.so.0");
        IntPtr sdl = NativeLibrary.Load(RuntimeInformation.ProcessArchitecture == Architecture.X64 && File.Exists(bundled)
            ? bundled : "libSDL2-2.0.so.0");
        SDL_WasInit = (delegate* unmanaged[Cdecl]<uint, uint>)NativeLibrary.GetExport(sdl, "SDL_WasInit");
        SDL_JoystickAttachVirtualEx = (delegate* unmanaged[Cdecl]<SDL_VirtualJoystickDesc*, int>)NativeLibrary.GetExport(sdl, "SDL_JoystickAttachVirtualEx");
        SDL_JoystickOpen = (delegate* unmanaged[Cdecl]<int, IntPtr>)NativeLibrary.GetExport(sdl, "SDL_JoystickOpen");
        SDL_JoystickSetVirtualButton = (delegate* unmanaged[Cdecl]<IntPtr, int, byte, int>)NativeLibrary.GetExport(sdl, "SDL_JoystickSetVirtualButton");
        SDL_JoystickSetVirtualAxis = (delegate* unmanaged[Cdecl]<IntPtr, int, short, int>)NativeLibrary.GetExport(sdl, "SDL_JoystickSetVirtualAxis");
        SDL_GetError = (delegate* unmanaged[Cdecl]<IntPtr>)NativeLibrary.GetExport(sdl, "SDL_GetError");
        // The pad is fed from standard input, so its input counts whether or not the window has
        // the focus.
        var SDL_SetHint = (delegate* unmanaged[Cdecl]<IntPtr, IntPtr, int>)NativeLibrary.GetExport(sdl, "SDL_SetHint");
        SDL_SetHint(Marshal.StringToHGlobalAnsi("SDL_JOYSTICK_ALLOW_BACKGROUND_EVENTS"), Marshal.StringToHGlobalAnsi("1"));

        Thread attach = new Thread(() =>
        {
            while (SDL_WasInit(SDL_INIT_GAMECONTROLLER) == 0)
                Thread.Sleep(20);
            Attach();
        });
        attach.IsBackground = true;
        attach.Start();
    }

    static void Attach()
    {
        SDL_VirtualJoystickDesc desc = new SDL_VirtualJoystickDesc();
        desc.version = 1;
        desc.type = SDL_JOYSTICK_TYPE_GAMECONTROLLER;
        desc.naxes = AxisCount;
        desc.nbuttons = ButtonCount;
        desc.button_mask = (1u << ButtonCount) - 1;
        desc.axis_mask = (1u << AxisCount) - 1;
        desc.name = Marshal.StringToHGlobalAnsi("Virtual Gamepad");
        desc.Rumble = &OnRumble;
        int index = SDL_JoystickAttachVirtualEx(&desc);
        IntPtr handle = index < 0 ? IntPtr.Zero : SDL_JoystickOpen(index);
        if (handle == IntPtr.Zero)
        {
            Console.Error.WriteLine("gamepad: cannot attach: " + Marshal.PtrToStringAnsi(SDL_GetError()));
            return;
        }
        lock (sync)
        {
            joystick = handle;
            for (int i = 0; i < ButtonCount; i++)
                SDL_JoystickSetVirtualButton(joystick, i, buttonState[i]);
            for (int i = 0; i < AxisCount; i++)
                SDL_JoystickSetVirtualAxis(joystick, i, axisState[i]);
        }
    }

    /// <summary>
    /// Takes one line "&lt;control&gt; &lt;value&gt;": a button with 1 (down) or 0 (up), a stick
    /// axis with -1 to 1 (Y positive is up), a trigger with 0 to 1. False when it cannot be read.
    /// </summary>
    public static bool Apply(string line)
    {
        string[] parts = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        float value;
        if (parts.Length != 2 || !float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            return false;
        string control = parts[0].ToUpperInvariant();
        int number;
        lock (sync)
        {
            if (Buttons.TryGetValue(control, out number))
            {
                if (value != 0 && value != 1)
                    return false;
                buttonState[number] = (byte)value;
                if (joystick != IntPtr.Zero)
                    SDL_JoystickSetVirtualButton(joystick, number, buttonState[number]);
                return true;
            }
            if (!Axes.TryGetValue(control, out number))
                return false;
            bool trigger = number >= 4;
            if (value > 1 || value < (trigger ? 0 : -1))
                return false;
            if (trigger)
                value = value * 2 - 1;      // SDL's trigger axis runs over the full range
            else if (number % 2 == 1)
                value = -value;             // SDL's Y axes point down
            axisState[number] = (short)Math.Round(value < 0 ? value * 32768 : value * 32767);
            if (joystick != IntPtr.Zero)
                SDL_JoystickSetVirtualAxis(joystick, number, axisState[number]);
            return true;
        }
    }

    [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
    static int OnRumble(IntPtr userdata, ushort low, ushort high)
    {
        // SDL sends the same levels again now and then; only changes are reported.
        if (low != lastLow || high != lastHigh)
        {
            lastLow = low;
            lastHigh = high;
            Console.Out.WriteLine(string.Format(CultureInfo.InvariantCulture, "rumble {0:0.00} {1:0.00}", low / 65535f, high / 65535f));
            Console.Out.Flush();
        }
        return 0;
    }
}
