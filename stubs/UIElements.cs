// Stand-in for Unity's UI Toolkit (UnityEngine.UIElements): a tree of elements read from a UXML file,
// queries, display, colour and enabled state, click and pointer-enter callbacks, and a list view. A
// disabled element, or one hidden by itself or a parent, gets no events. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace UnityEngine.UIElements
{
    public enum DisplayStyle { Flex, None }

    public struct StyleColor
    {
        public Color value;
        public StyleColor(Color value) { this.value = value; }
    }

    public class Style
    {
        public DisplayStyle display;
        public StyleColor color;
    }

    public class ClickEvent { }

    public class PointerEnterEvent { }

    public class VisualElement
    {
        public string name;
        public VisualElement parent;
        public readonly List<VisualElement> children = new List<VisualElement>();
        public readonly Style style = new Style();
        public bool enabledSelf { get; private set; } = true;
        readonly List<Delegate> callbacks = new List<Delegate>();

        public void Add(VisualElement child)
        {
            child.parent = this;
            children.Add(child);
        }

        public IEnumerable<VisualElement> Descendants() => children.SelectMany(c => c.Descendants().Prepend(c));

        public T Q<T>(string name) where T : VisualElement => Descendants().OfType<T>().FirstOrDefault(e => e.name == name);

        public void SetEnabled(bool value) => enabledSelf = value;

        public void RegisterCallback<T>(Action<T> callback) => callbacks.Add(callback);

        public bool shown => style.display != DisplayStyle.None && (parent == null || parent.shown);

        public bool enabledInHierarchy => enabledSelf && (parent == null || parent.enabledInHierarchy);

        public void SendEvent<T>(T evt)
        {
            // Only this element's own callbacks run here; Unity also passes the event through the
            // element's parents, in trickle-down and bubble-up phases.
            if (!shown || !enabledInHierarchy) return;
            foreach (Action<T> callback in callbacks.OfType<Action<T>>().ToList()) PlayerLoop.Guard(() => callback(evt));
        }
    }

    public class TextElement : VisualElement
    {
        public string text = string.Empty;
    }

    public class Label : TextElement { }

    public class Button : TextElement { }

    public class Column
    {
        public Action<VisualElement, int> bindCell;
    }

    public class MultiColumnListView : VisualElement
    {
        public readonly List<Column> columns = new List<Column>();
        public IList itemsSource;
        public int selectedIndex = -1;
        public object selectedItem => itemsSource != null && selectedIndex >= 0 && selectedIndex < itemsSource.Count ? itemsSource[selectedIndex] : null;

        /// <summary>One row of Label cells per item, each bound by its column.</summary>
        public void Rebuild()
        {
            children.Clear();
            selectedIndex = -1;
            for (int i = 0; i < itemsSource.Count; i++)
            {
                var row = new VisualElement { name = "Row" + i };
                Add(row);
                foreach (Column column in columns)
                {
                    var cell = new Label();
                    row.Add(cell);
                    column.bindCell?.Invoke(cell, i);
                }
            }
        }
    }

    public class UIDocument : Behaviour
    {
        /// <summary>Path of the UXML file, beside the build.</summary>
        public string visualTreeAsset;
        VisualElement root;

        /// <summary>
        /// The tree is read from the file on first access and then kept; in Unity, visualTreeAsset
        /// is an asset object, not a file path.
        /// </summary>
        public VisualElement rootVisualElement => root ??= Build(XElement.Load(Path.Combine(AppContext.BaseDirectory, visualTreeAsset)));

        static VisualElement Build(XElement xml)
        {
            VisualElement element = xml.Name.LocalName switch
            {
                "Label" => new Label(),
                "Button" => new Button(),
                "MultiColumnListView" => new MultiColumnListView(),
                _ => new VisualElement()
            };
            element.name = (string)xml.Attribute("name");
            if (element is TextElement text) text.text = (string)xml.Attribute("text") ?? string.Empty;
            foreach (XElement child in xml.Elements())
            {
                if (element is MultiColumnListView list) list.columns.AddRange(child.Elements().Select(c => new Column()));
                else element.Add(Build(child));
            }
            return element;
        }
    }
}
