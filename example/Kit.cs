// The host's scene-building helpers: what the editor's serialisation does in Unity.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GameHost
{
    /// <summary>
    /// Scene builders import these through using static, so calls like Add, Label and Set read
    /// unqualified.
    /// </summary>
    public static class Kit
    {
        public static GameObject Obj(string name, Transform parent = null, bool active = true)
        {
            var go = new GameObject(name);
            if (parent != null)
            {
                // With worldPositionStays false the new object keeps its local position, rotation
                // and scale under the parent.
                go.transform.SetParent(parent, false);
            }
            if (!active)
            {
                // Deactivated after parenting, so the object is inactive in its own right, not
                // only through its parent.
                go.SetActive(false);
            }
            return go;
        }

        public static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component
        {
            // When active is false, the component is added to an already inactive object.
            return Obj(name, parent, active).AddComponent<T>();
        }

        // A UI text (placeholder art, real words).
        public static UnityEngine.UI.Text Label(string name, Transform parent, string text, bool active = true)
        {
            var label = Add<UnityEngine.UI.Text>(name, parent, active);
            label.text = text;
            return label;
        }

        // A UI button with its onClick wired as the scene would, and its caption (none when text is null).
        public static UnityEngine.UI.Button UIButton(string name, Transform parent, string text, UnityEngine.Events.UnityAction onClick, string textName = "Text")
        {
            var button = Add<UnityEngine.UI.Button>(name, parent);
            if (onClick != null)
            {
                // A null onClick leaves the button without a listener; the caption child is named
                // textName.
                button.onClick.AddListener(onClick);
            }
            if (text != null)
            {
                Label(textName, button.transform, text);
            }
            return button;
        }

        // Sets a serialised field, public or private, declared anywhere up the class chain.
        public static void Set(object target, string field, object value)
        {
            // Static fields are found too, and SetValue ignores the target for them; a name that
            // no class in the chain declares throws MissingFieldException.
            Field(target.GetType(), field).SetValue(target, value);
        }

        public static T Get<T>(object target, string field)
        {
            // A field whose value is not a T makes the cast throw InvalidCastException.
            return (T)Field(target.GetType(), field).GetValue(target);
        }

        // What loading a scene does to the game's serialised fields that the scene left empty:
        // strings read "", arrays and lists are empty, [Serializable] classes are made. Builders
        // call it at their end (prefab makers on their prefab roots).
        public static void Deserialise(int buildIndex)
        {
            // Walks the root objects of the scene registered at that build index.
            foreach (var root in SceneManager.GetSceneByBuildIndex(buildIndex).GetRootGameObjects())
            {
                Deserialise(root);
            }
        }

        public static void Deserialise(GameObject root)
        {
            // includeInactive is true, so hidden objects are filled too; only components from the
            // game's own assembly are touched.
            foreach (var c in root.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (c.GetType().Assembly == typeof(LevelParameters).Assembly)
                {
                    Fill(c, 0);
                }
            }
        }

        static void Fill(object target, int depth)
        {
            // The walk stops at MonoBehaviour or object, so Unity's own base-class fields are
            // never filled.
            for (var t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // These are the fields this code treats as serialised: not readonly, not
                    // [NonSerialized], and public or marked [SerializeField].
                    if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                    {
                        continue;
                    }
                    var value = f.GetValue(target);
                    if (value == null)
                    {
                        // Empty can return null (for example a UnityEngine.Object reference), in
                        // which case the field stays null.
                        f.SetValue(target, value = Empty(f.FieldType));
                    }
                    // Depth is capped at 7, so classes that contain their own type stop recursing.
                    // Null array elements of a plain class are created, and each element is filled
                    // in turn; List elements are not walked, since List is a core-library type and
                    // Plain rejects it.
                    if (depth < 7 && value is Array array && Plain(f.FieldType.GetElementType()))
                    {
                        for (int i = 0; i < array.Length; i++)
                        {
                            array.SetValue(array.GetValue(i) ?? Empty(f.FieldType.GetElementType()), i);
                            Fill(array.GetValue(i), depth + 1);
                        }
                    }
                    else if (depth < 7 && value != null && Plain(f.FieldType))
                    {
                        Fill(value, depth + 1);
                    }
                }
            }
        }

        static object Empty(Type type)
        {
            if (type == typeof(string))
            {
                return "";
            }
            if (type.IsArray && type.GetArrayRank() == 1)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            // && binds tighter than ||, so this reads as (List<>) or Plain; both are built with a
            // parameterless constructor.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) || Plain(type))
            {
                return Activator.CreateInstance(type);
            }
            // Types with no empty form, such as UnityEngine.Object references, interfaces and
            // multi-dimensional arrays, return null.
            return null;
        }

        static bool Plain(Type type)
        {
            // A [Serializable] non-abstract class outside the core library, with a public
            // parameterless constructor, that is not an array, string, UnityEngine.Object or
            // delegate.
            return type.IsClass && type.IsSerializable && !type.IsAbstract && !type.IsArray && type != typeof(string)
                && !typeof(UnityEngine.Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type)
                && type.Assembly != typeof(object).Assembly && type.GetConstructor(Type.EmptyTypes) != null;
        }

        static FieldInfo Field(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                // DeclaredOnly at each level of the class chain finds private fields of base
                // classes, which GetField on the derived type alone would not return.
                var f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    return f;
                }
            }
            throw new MissingFieldException(type.Name, name);
        }
    }
}
