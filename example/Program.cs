// The start: builds the first scene, runs the frame loop and reads typed input, one command a line,
// as the stand-in for the touch screen. After each command it prints what the screen shows.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
    const string Help = "commands: wait SECONDS | tap Class.Method [ARGS] | type Class.field TEXT | drag CARD X Z | back | show | quit";

    public static int Main()
    {
        bool quit = false;
        Application.quitting += () => quit = true;
        Scene.Start();
        Console.WriteLine(Help);
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            if (line.Trim() == "quit") break;
            try { Run(line.Trim()); }
            catch (Exception e) { Console.WriteLine("error: " + (e.InnerException ?? e).Message); Console.Error.WriteLine(e); }
            if (!quit) Console.Write(Scene.Describe());
        }
        return 0;
    }

    public static void Run(string line)
    {
        var words = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        switch (words[0])
        {
            case "wait":
                Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                return;
            case "show":
                return;
            case "back":
                Input.buttonsDown.Add("Esc");
                Engine.Frame();
                Input.buttonsDown.Clear();
                break;
            case "tap":
                Tap(words[1], words.Length > 2 ? words[2].Split(' ') : new string[0]);
                break;
            case "type":
                Type(words[1], words.Length > 2 ? words[2] : "");
                break;
            case "drag":
                var to = words[2].Split(' ');
                Drag(int.Parse(words[1]), float.Parse(to[0], CultureInfo.InvariantCulture), float.Parse(to[1], CultureInfo.InvariantCulture));
                break;
            default:
                Console.WriteLine(Help);
                return;
        }
        Engine.Run(0.5f);
    }

    /// <summary>The active object of the class named, as a touch can only reach what is shown.</summary>
    static Component Find(string className)
    {
        var type = typeof(GameManager).Assembly.GetType(className) ?? throw new ArgumentException("no class " + className);
        return Resources.FindObjectsOfTypeAll(type).Cast<Component>().FirstOrDefault(c => c.gameObject.activeInHierarchy)
            ?? throw new ArgumentException(className + " is not on the screen");
    }

    /// <summary>The object a path names: the shown widget of a class, then fields, each maybe indexed
    /// (e.g. WidgetCards.DeckCards[2]), as a touch reaches one of several cards or slots.</summary>
    static object Target(string path)
    {
        var steps = path.Split('.');
        object target = Find(steps[0]);
        foreach (var step in steps.Skip(1))
        {
            var name = step.Split('[')[0];
            target = target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(target)
                ?? throw new ArgumentException("no field " + name);
            if (name != step) target = ((System.Collections.IList)target)[int.Parse(step.Substring(name.Length + 1).TrimEnd(']'))];
        }
        if (target is Component c && !c.gameObject.activeInHierarchy) throw new ArgumentException(path + " is not on the screen");
        if (target is Component t && t.GetComponent<Collider>() is Collider col && !col.enabled) throw new ArgumentException(path + " takes no touch");
        return target;
    }

    static void Tap(string handler, string[] args)
    {
        int dot = handler.LastIndexOf('.');
        var target = Target(handler.Substring(0, dot));
        // A touch reaches only the UI: components under the GUI's UI root, and their public methods (the engine's aside).
        var under = (target as Component)?.transform;
        while (under != null && under != GUIManager.Me._UIRoot) under = under.parent;
        if (under == null) throw new ArgumentException(handler.Substring(0, dot) + " is not on the UI");
        var method = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
            .FirstOrDefault(m => m.Name == handler.Substring(dot + 1) && m.GetParameters().Length == args.Length && m.DeclaringType.Assembly == typeof(GameManager).Assembly)
            ?? throw new ArgumentException("no handler " + handler + " with " + args.Length + " arguments");
        // A handler the scene puts on a button of its own (Scene.Buttons) is reached only while that button shows.
        if (Scene.Buttons.TryGetValue(target.GetType().Name + "." + method.Name, out var shown) && !shown.activeInHierarchy) throw new ArgumentException(handler + ": its button is not on the screen");
        // NGUI sends no click to a disabled button (a handler btnX_Clicked is the button btnX's).
        if (target.GetType().GetField(method.Name.Split('_')[0], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(target) is UIButton button && !button.isEnabled)
            throw new ArgumentException(handler.Substring(0, handler.LastIndexOf('_')) + " is disabled");
        // A tile that is itself the button (e.g. a shop item) takes no tap while disabled either.
        if ((target as Component)?.GetComponent<UIButton>() is UIButton own && !own.isEnabled) throw new ArgumentException(handler + ": the button is disabled");
        var values = method.GetParameters().Select((p, i) => p.ParameterType.IsEnum
            ? Enum.Parse(p.ParameterType, args[i]) : Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
        method.Invoke(target, values);
        Scene.Wired(target, method.Name);
    }

    /// <summary>A finger on hand card N (NGUI's OnPress on the card) moving over frames to the screen point
    /// over the ground point (x, 0, z), as the mission camera shows it, then lifted.</summary>
    static void Drag(int card, float x, float z)
    {
        var target = (Component)Target("WidgetMissionAction.BottomCards[" + card + "]");
        var press = target.GetType().GetMethod("OnPress", BindingFlags.Instance | BindingFlags.NonPublic);
        Vector3 from = new Vector3(Screen.width * (0.3f + 0.13f * card), Screen.height * 0.05f, 0);
        void Finger(Vector3 at, TouchPhase phase)
        {
            Input.mousePosition = at;
            Input.touches = new[] { new Touch { fingerId = 0, position = at, phase = phase } };
        }
        Finger(from, TouchPhase.Began);
        press.Invoke(target, new object[] { true });
        Engine.Frame();
        const int steps = 20;
        for (int i = 1; i <= steps + 5; i++)
        {
            var end = MissionCamera.Me.Cam.WorldToScreenPoint(new Vector3(x, 0, z));
            Finger(Vector3.Lerp(from, new Vector3(end.x, end.y, 0), i / (float)steps), TouchPhase.Moved);
            Engine.Frame();
        }
        Input.touches = new[] { new Touch { fingerId = 0, position = Input.mousePosition, phase = TouchPhase.Ended } };
        press.Invoke(target, new object[] { false });
        Engine.Frame();
        Input.touches = new Touch[0];
    }

    static void Type(string field, string text)
    {
        int dot = field.LastIndexOf('.');
        var target = Target(field.Substring(0, dot));
        var value = target.GetType().GetField(field.Substring(dot + 1), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(target)
            ?? throw new ArgumentException("no field " + field);
        if (value is UIInput input) input.value = text;
        else if (value is UILabel label) label.text = text;
        else if (value is UIProgressBar slider) slider.value = float.Parse(text, CultureInfo.InvariantCulture);
        else throw new ArgumentException(field + " takes no text");
        Scene.Wired(target, field.Substring(dot + 1));
    }
}
