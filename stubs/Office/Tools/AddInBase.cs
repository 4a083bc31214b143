// Plain stand-in for the VSTO runtime (Microsoft.Office.Tools): the add-in base class and the
// factory, with only the members the add-in calls, under the names Microsoft documents. In the
// real runtime Factory is an interface implemented by the loader; here it is a class a host
// creates. A host loads an add-in as the VSTO loader does: it constructs the ThisAddIn class with
// a Factory and an IServiceProvider that answers IHostItemProvider (which hands out the host's
// Application), then calls the EntryPoint steps and asks IAddInExtension.RequestService for the
// IRibbonExtensibility object.
using System;
using Microsoft.Office.Core;
using Microsoft.Office.Tools.Ribbon;

namespace Microsoft.Office.Tools
{
    /// <summary>The steps the loader runs on an add-in, in this order: Initialize, InitializeDataBindings, FinishInitialization; OnShutdown at unload.</summary>
    public interface EntryPoint
    {
        void Initialize();
        void InitializeDataBindings();
        void FinishInitialization();
        void OnStartup();
        void OnShutdown();
        void BeginInit();
        void EndInit();
    }

    /// <summary>What the loader asks an add-in for on behalf of the Office application.</summary>
    public interface IAddInExtension
    {
        object RequestService(Guid serviceGuid);
    }

    /// <summary>Hands out the host's objects (for an add-in: the Application) by type and cookie.</summary>
    public interface IHostItemProvider
    {
        object GetHostObject(Type primaryType, string primaryCookie);
    }

    /// <summary>The cached-data store of a host item; an add-in's host usually has none.</summary>
    public interface ICachedDataProvider
    {
        bool IsCacheInitialized { get; }
        void FillCachedData(object hostItem);
        bool IsCached(object obj, string memberName);
        bool NeedsFill(object obj, string memberName);
        void StartCaching(object obj, string memberName);
        void StopCaching(object obj, string memberName);
    }

    public abstract class AddInBase : EntryPoint, IAddInExtension
    {
        private readonly IServiceProvider serviceProvider;

        protected AddInBase(Factory factory, IServiceProvider serviceProvider, string primaryCookie, string identifier)
        {
            this.serviceProvider = serviceProvider;
        }

        public event EventHandler Startup;
        public event EventHandler Shutdown;

        public ICachedDataProvider DataHost => serviceProvider?.GetService(typeof(ICachedDataProvider)) as ICachedDataProvider;

        protected T GetHostItem<T>(Type primaryType, string primaryCookie)
        {
            var provider = (IHostItemProvider)serviceProvider.GetService(typeof(IHostItemProvider));
            return (T)provider.GetHostObject(primaryType, primaryCookie);
        }

        protected virtual void Initialize() { }
        protected virtual void InitializeDataBindings() { }
        protected virtual void FinishInitialization() { }
        protected virtual void OnStartup() => Startup?.Invoke(this, EventArgs.Empty);
        protected virtual void OnShutdown() => Shutdown?.Invoke(this, EventArgs.Empty);

        // Batches property changes during initialization; the stand-in has nothing to batch.
        public void BeginInit() { }
        public void EndInit() { }

        protected virtual IRibbonExtensibility CreateRibbonExtensibilityObject() => null;

        protected virtual object RequestService(Guid serviceGuid)
        {
            return serviceGuid == typeof(IRibbonExtensibility).GUID ? CreateRibbonExtensibilityObject() : null;
        }

        void EntryPoint.Initialize() => Initialize();
        void EntryPoint.InitializeDataBindings() => InitializeDataBindings();
        void EntryPoint.FinishInitialization() => FinishInitialization();
        void EntryPoint.OnStartup() => OnStartup();
        void EntryPoint.OnShutdown() => OnShutdown();
        object IAddInExtension.RequestService(Guid serviceGuid) => RequestService(serviceGuid);
    }

    public class Factory
    {
        private readonly RibbonFactory ribbonFactory = new RibbonFactory();

        public RibbonFactory GetRibbonFactory() => ribbonFactory;

        public CustomTaskPaneCollection CreateCustomTaskPaneCollection(IServiceProvider serviceProvider, IHostItemProvider hostItemProvider, string primaryCookie, string identifier, object containerComponent)
        {
            return new CustomTaskPaneCollection();
        }
    }
}
