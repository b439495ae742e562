// The user's actions as the engine delivers them, one line each:
//   Object.Method [arguments]  calls the method on the named object's component, or on the object
//                              itself (a button's click, e.g. CrashScreen.SetActive false);
//   Object.field=value         sets a field (the physics' part, e.g. PlayerManager.isDead=true);
//   Object.member              prints a field or property (e.g. SpeedCooldown.fillAmount);
//   wait SECONDS               runs game time;
//   screen                     prints the shown panels, texts and level objects.
// Arguments are converted to the parameters' types: a GameObject by its name, a vector as x,y,
// a delegate as a callback that prints its result; missing ones take their default.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using TMPro;
using UnityEngine;

public static class Commands
{
    const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

    /// <summary>Sets the platform and bundle id: desktop, android, amazon or iphone.</summary>
    public static void UsePlatform(string name)
    {
        switch (name)
        {
            case "android": Application.platform = RuntimePlatform.Android; Application.bundleIdentifier = DataValues.GOOGLE_BUNDLE_ID; break;
            case "amazon": Application.platform = RuntimePlatform.Android; Application.bundleIdentifier = DataValues.AMAZON_BUNDLE_ID; break;
            case "iphone": Application.platform = RuntimePlatform.IPhonePlayer; Application.bundleIdentifier = DataValues.GOOGLE_BUNDLE_ID; break;
            case "desktop": Application.platform = RuntimePlatform.LinuxPlayer; Application.bundleIdentifier = ""; break;
            default: throw new ArgumentException("unknown platform " + name);
        }
    }

    public static void Execute(string line)
    {
        line = line.Trim();
        string[] words = line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || line.StartsWith("#")) return;

        if (words[0] == "screen") Print();
        else if (words[0] == "wait") Host.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
        else if (words[0].Contains('=')) Set(words[0]);
        else Call(words[0], words.Length > 1 ? words[1].Split(' ', StringSplitOptions.RemoveEmptyEntries) : new string[0]);
    }

    static (object target, MemberInfo member) Find(string path)
    {
        int dot = path.LastIndexOf('.');
        string objectName = path.Substring(0, dot), memberName = path.Substring(dot + 1);
        GameObject go = Host.Objects.FirstOrDefault(o => o.name == objectName) ?? throw new ArgumentException("no object " + objectName);
        foreach (object c in go.GetComponents<Component>().Append<object>(go))
        {
            for (Type t = c.GetType(); t != null; t = t.BaseType)
            {
                MemberInfo member = t.GetMember(memberName, All | BindingFlags.DeclaredOnly).FirstOrDefault();
                if (member != null) return (c, member);
            }
        }
        throw new ArgumentException(objectName + " has no " + memberName);
    }

    static void Set(string assignment)
    {
        string[] parts = assignment.Split('=');
        var (target, member) = Find(parts[0]);
        if (member is FieldInfo field) field.SetValue(field.IsStatic ? null : target, Convert(parts[1], field.FieldType));
        else if (member is PropertyInfo property) property.SetValue(target, Convert(parts[1], property.PropertyType));
    }

    static void Call(string path, string[] args)
    {
        var (target, member) = Find(path);
        if (member is FieldInfo field) { Console.WriteLine(path + " = " + field.GetValue(field.IsStatic ? null : target)); return; }
        if (member is PropertyInfo property) { Console.WriteLine(path + " = " + property.GetValue(target)); return; }
        var method = member as MethodInfo ?? throw new ArgumentException(path + " is not a method");
        ParameterInfo[] parameters = method.GetParameters();
        object[] values = parameters.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType)
            : typeof(Delegate).IsAssignableFrom(p.ParameterType) ? Convert(null, p.ParameterType)
            : p.HasDefaultValue ? p.DefaultValue : Default(p.ParameterType)).ToArray();
        object result = method.Invoke(method.IsStatic ? null : target, values);
        if (result is IEnumerator routine) ((MonoBehaviour)target).StartCoroutine(routine);
        else if (method.ReturnType != typeof(void)) Console.WriteLine(path + " returned " + result);
    }

    static object Default(Type type)
    {
        return type.IsValueType ? Activator.CreateInstance(type) : null;
    }

    static object Convert(string text, Type type)
    {
        if (typeof(Delegate).IsAssignableFrom(type)) return Callback(type);
        if (type == typeof(string)) return text;
        if (type == typeof(GameObject)) return Host.Objects.First(o => o.name == text);
        if (type.IsEnum) return Enum.Parse(type, text);
        if (type == typeof(Vector3) || type == typeof(Vector2))
        {
            float[] xyz = text.Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).Concat(new[] { 0f, 0f }).ToArray();
            var v3 = new Vector3(xyz[0], xyz[1], xyz[2]);
            return type == typeof(Vector3) ? (object)v3 : (Vector2)v3;
        }
        return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    /// <summary>A delegate of the given type that prints what it is called with.</summary>
    static Delegate Callback(Type delegateType)
    {
        ParameterExpression[] parameters = delegateType.GetMethod("Invoke").GetParameters()
            .Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
        MethodInfo print = typeof(Commands).GetMethod(nameof(PrintCallback), All);
        Expression body = Expression.Call(print, Expression.NewArrayInit(typeof(object), parameters.Select(p => Expression.Convert(p, typeof(object)))));
        return Expression.Lambda(delegateType, body, parameters).Compile();
    }

    static void PrintCallback(object[] values)
    {
        Console.WriteLine("callback: " + string.Join(", ", values));
    }

    /// <summary>Prints the shown objects under the canvas and the level, with their texts or positions.</summary>
    static void Print()
    {
        foreach (GameObject root in Host.Objects.Where(o => o.transform.parent == null && o.activeSelf && (o.name == "Canvas" || o.name == "LevelGenerator" || o.name == "Submarine")))
        {
            Print(root.transform, 0);
        }
    }

    static void Print(Transform t, int depth)
    {
        TextMeshProUGUI text = t.GetComponent<TextMeshProUGUI>();
        string shown = text != null ? ": " + text.text : t.parent != null && t.parent.name == "Obstacles" || t.name == "Submarine" ? " at " + t.position : "";
        Console.WriteLine(new string(' ', depth * 2) + t.name + shown);
        foreach (Transform child in t)
        {
            if (child.gameObject.activeSelf) Print(child, depth + 1);
        }
    }
}
