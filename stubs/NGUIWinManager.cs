// Stand-in for the NGUIWinManager window manager: windows opened by name over the NdGui stand-in, with no renderer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using NdGui;

namespace NGUIWinManager
{
    [AttributeUsage(AttributeTargets.Class)]
    public class WindowAttribute : Attribute
    {
        public readonly string Name;

        public WindowAttribute(string name)
        {
            this.Name = name;
        }
    }

    public abstract class WindowBase
    {
        protected string mPackageName;
        protected string mPackagePath;
        protected string mComponentName;
        protected bool IsSingle;
        protected int mFillType;
        internal GComponent root;
        private bool _visible;

        public abstract void Init();
        public abstract void OnDisable();
        public abstract void OnEnable();
        public abstract void OnHide();
        public abstract void OnShow();
        public abstract void Realse();
        protected abstract void InitWidget();
        protected abstract void OnAddListener();
        protected abstract void OnRemoveListener();
        protected abstract void RealseWidget();

        public virtual void Update(float time)
        {
        }

        public bool IsVisible()
        {
            return this._visible;
        }

        internal void Open()
        {
            UIPackage.AddPackage(this.mPackagePath);
            this.root = UIPackage.CreateObjectFromURL(UIPackage.GetItemURL(this.mPackageName, this.mComponentName), this.mComponentName);
            this.InitWidget();
            this.OnAddListener();
            this.OnEnable();
            this.OnShow();
            this._visible = true;
        }

        internal void Close()
        {
            this._visible = false;
            this.OnHide();
            this.OnDisable();
            this.OnRemoveListener();
            this.RealseWidget();
            this.Realse();
        }
    }

    public abstract class WindowBase<T> : WindowBase where T : GComponent
    {
        protected T ui
        {
            get { return (T)this.root; }
        }
    }

    public class WindowManager
    {
        public static readonly WindowManager Instance = new WindowManager();
        private readonly Dictionary<string, WindowBase> _windows = new Dictionary<string, WindowBase>();

        public WindowBase ShowWindow(string name, object param)
        {
            if (!this._windows.TryGetValue(name, out WindowBase window))
            {
                Type type = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a => a.GetExportedTypes())
                    .First(t => t.GetCustomAttribute<WindowAttribute>()?.Name == name);
                window = (WindowBase)Activator.CreateInstance(type);
                this._windows[name] = window;
                window.Open();
            }
            return window;
        }

        public void CloseWindow(string name)
        {
            if (this._windows.Remove(name, out WindowBase window))
            {
                window.Close();
            }
        }

        public WindowBase GetWindow(string name)
        {
            return this._windows.TryGetValue(name, out WindowBase window) ? window : null;
        }

        public void Update(float time)
        {
            foreach (WindowBase window in this._windows.Values.ToList())
            {
                window.Update(time);
            }
        }

        // a click on a child of an open window, by its path: window/child/.../child (list items by index)
        public void Click(string path)
        {
            string[] names = path.Split('/');
            GObject target = this._windows[names[0]].root;
            foreach (string name in names.Skip(1))
            {
                target = target.asCom.GetChild(name);
            }
            target.onClick.Call();
        }

        // the renderer's picture: the open windows' trees as text
        public string Draw()
        {
            StringBuilder output = new StringBuilder();
            foreach (WindowBase window in this._windows.Values)
            {
                window.root.Draw(output, "");
            }
            return output.ToString();
        }
    }
}
