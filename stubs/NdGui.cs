// Stand-in for the NdGui UI library: the object tree built from a package's view file, with no renderer; Draw gives the tree as text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using NdGui.EventType;
using NdGui.Utils;
using NDAssertFileUtil;

namespace NdGui.Utils
{
    public class XML
    {
        internal readonly XElement element;

        internal XML(XElement element)
        {
            this.element = element;
        }
    }
}

namespace NdGui.EventType
{
    public class EventListener
    {
        private readonly List<Action> _callbacks = new List<Action>();

        public void Add(Action callback)
        {
            this._callbacks.Add(callback);
        }

        // a click: the listeners called
        public void Call()
        {
            foreach (Action callback in this._callbacks.ToArray())
            {
                callback();
            }
        }
    }
}

namespace NdGui
{
    public delegate void ListItemRenderer(int index, GObject item);

    public class GObject
    {
        public string name;
        public readonly EventListener onClick = new EventListener();

        public GComponent asCom { get { return this as GComponent; } }
        public GButton asButton { get { return this as GButton; } }
        public GTextField asTextField { get { return this as GTextField; } }
        public GProgressBar asProgress { get { return this as GProgressBar; } }
        public GList asList { get { return this as GList; } }
        public GGraph asGraph { get { return this as GGraph; } }

        internal virtual string Label
        {
            get { return this.name; }
        }

        internal virtual void Draw(StringBuilder output, string indent)
        {
            output.Append(indent).AppendLine(this.Label);
        }
    }

    public class GComponent : GObject
    {
        internal readonly List<GObject> children = new List<GObject>();
        private readonly List<Controller> _controllers = new List<Controller>();

        public GObject GetChild(string name)
        {
            return this.children.Find(c => c.name == name);
        }

        public Controller GetController(string name)
        {
            return this._controllers.Find(c => c.name == name);
        }

        public virtual void ConstructFromXML(XML xml)
        {
            foreach (XElement element in xml.element.Elements())
            {
                string kind = element.Name.LocalName;
                if (kind == "controller")
                {
                    this._controllers.Add(new Controller { name = (string)element.Attribute("name") });
                    continue;
                }
                GObject child = kind == "button" ? new GButton() : kind == "text" ? new GTextField() : kind == "graph" ? new GGraph()
                    : kind == "progress" ? new GProgressBar() : kind == "list" ? new GList() : new GComponent();
                child.name = (string)element.Attribute("name");
                if (child is GList list)
                {
                    list.defaultItem = (string)element.Attribute("item");
                }
                else if (child is GComponent component)
                {
                    component.ConstructFromXML(new XML(element));
                }
                this.children.Add(child);
            }
        }

        internal override string Label
        {
            get { return this._controllers.Count == 0 ? this.name : this.name + " [" + string.Join(" ", this._controllers.Select(c => c.name + "=" + c.selectedIndex)) + "]"; }
        }

        internal override void Draw(StringBuilder output, string indent)
        {
            base.Draw(output, indent);
            foreach (GObject child in this.children)
            {
                child.Draw(output, indent + "  ");
            }
        }
    }

    public class GButton : GComponent
    {
    }

    public class GGraph : GObject
    {
    }

    public class GTextField : GObject
    {
        public string text = "";

        internal override string Label
        {
            get { return this.name + ": " + this.text; }
        }
    }

    public class GProgressBar : GObject
    {
        public double value;

        internal override string Label
        {
            get { return this.name + ": " + this.value; }
        }
    }

    public class GList : GComponent
    {
        internal string defaultItem;
        public ListItemRenderer itemRenderer;

        public int numItems
        {
            get { return this.children.Count; }
            set
            {
                this.children.Clear();
                for (int i = 0; i < value; i++)
                {
                    this.children.Add(UIPackage.CreateObjectFromURL(this.defaultItem, i.ToString()));
                }
                for (int i = 0; i < value; i++)
                {
                    this.itemRenderer?.Invoke(i, this.children[i]);
                }
            }
        }

        public void SetVirtual()
        {
        }
    }

    public class Controller
    {
        public string name;
        public int selectedIndex;
    }

    public static class UIObjectFactory
    {
        internal static readonly Dictionary<string, Type> Extensions = new Dictionary<string, Type>();

        public static void SetPackageItemExtension(string url, Type type)
        {
            Extensions[url] = type;
        }
    }

    public static class UIPackage
    {
        private static readonly Dictionary<string, XElement> Items = new Dictionary<string, XElement>();
        private static readonly HashSet<string> Loaded = new HashSet<string>();

        // the view file: ABRoot/path.xml, a <package name=""> of components, read once
        public static void AddPackage(string path)
        {
            string file = Path.Combine(GamePath.ABRoot, path + ".xml");
            if (!Loaded.Add(file))
            {
                return;
            }
            XElement package = XElement.Load(file);
            foreach (XElement item in package.Elements())
            {
                Items[GetItemURL((string)package.Attribute("name"), (string)item.Attribute("name"))] = item;
            }
        }

        public static string GetItemURL(string packageName, string itemName)
        {
            return "ui://" + packageName + "/" + itemName;
        }

        internal static GComponent CreateObjectFromURL(string url, string name)
        {
            UIObjectFactory.Extensions.TryGetValue(url, out Type type);
            GComponent component = (GComponent)Activator.CreateInstance(type ?? typeof(GComponent));
            component.name = name;
            component.ConstructFromXML(new XML(Items[url]));
            return component;
        }
    }
}
