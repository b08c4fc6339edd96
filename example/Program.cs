// The start: builds the first scene, runs the frame loop and reads typed input, one command a line,
// as the stand-in for the touch screen. After each command it prints what the screen shows.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
    const string Help = "commands: wait SECONDS | tap Class.Method [ARGS] | type Class.field TEXT | back | show | quit";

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
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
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

    static void Tap(string handler, string[] args)
    {
        int dot = handler.LastIndexOf('.');
        var target = Find(handler.Substring(0, dot));
        var method = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .FirstOrDefault(m => m.Name == handler.Substring(dot + 1) && m.GetParameters().Length == args.Length)
            ?? throw new ArgumentException("no handler " + handler + " with " + args.Length + " arguments");
        var values = method.GetParameters().Select((p, i) => p.ParameterType.IsEnum
            ? Enum.Parse(p.ParameterType, args[i]) : Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
        method.Invoke(target, values);
    }

    static void Type(string field, string text)
    {
        int dot = field.LastIndexOf('.');
        var target = Find(field.Substring(0, dot));
        var value = target.GetType().GetField(field.Substring(dot + 1), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(target)
            ?? throw new ArgumentException("no field " + field);
        if (value is UIInput input) input.value = text;
        else if (value is UILabel label) label.text = text;
        else throw new ArgumentException(field + " takes no text");
    }
}
