namespace AppServices
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using Microsoft.VisualBasic;
    using Microsoft.VisualBasic.ApplicationServices;
    using Microsoft.VisualBasic.CompilerServices;
    using Microsoft.VisualBasic.MyServices.Internal;

    [GeneratedCode("MyTemplate", "8.0.0.0"), HideModuleName, StandardModule]
    internal static class MyModule
    {
        private static readonly InstanceHolder<Microsoft.VisualBasic.Devices.Computer> computerProvider = new InstanceHolder<Microsoft.VisualBasic.Devices.Computer>();
        private static readonly InstanceHolder<Microsoft.VisualBasic.ApplicationServices.ApplicationBase> applicationProvider = new InstanceHolder<Microsoft.VisualBasic.ApplicationServices.ApplicationBase>();
        private static readonly InstanceHolder<Microsoft.VisualBasic.ApplicationServices.User> userProvider = new InstanceHolder<Microsoft.VisualBasic.ApplicationServices.User>();
        private static readonly InstanceHolder<WebServicesHelper> webServicesProvider = new InstanceHolder<WebServicesHelper>();

        [HelpKeyword("My.Computer")]
        internal static Microsoft.VisualBasic.Devices.Computer Computer
        {
            [DebuggerHidden]
            get
            {
                return computerProvider.GetInstance;
            }
        }

        [HelpKeyword("My.Application")]
        internal static Microsoft.VisualBasic.ApplicationServices.ApplicationBase Application
        {
            [DebuggerHidden]
            get
            {
                return applicationProvider.GetInstance;
            }
        }

        [HelpKeyword("My.User")]
        internal static Microsoft.VisualBasic.ApplicationServices.User User
        {
            [DebuggerHidden]
            get
            {
                return userProvider.GetInstance;
            }
        }

        [HelpKeyword("My.WebServices")]
        internal static WebServicesHelper WebServices
        {
            [DebuggerHidden]
            get
            {
                return webServicesProvider.GetInstance;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never), MyGroupCollection("System.Web.Services.Protocols.SoapHttpClientProtocol", "Create__Instance__", "Dispose__Instance__", "")]
        internal sealed class WebServicesHelper
        {
            [DebuggerHidden, EditorBrowsable(EditorBrowsableState.Never)]
            public WebServicesHelper()
            {
            }

            [DebuggerHidden, EditorBrowsable(EditorBrowsableState.Never)]
            public override bool Equals(object o)
            {
                return base.Equals(RuntimeHelpers.GetObjectValue(o));
            }

            [DebuggerHidden, EditorBrowsable(EditorBrowsableState.Never)]
            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            [DebuggerHidden, EditorBrowsable(EditorBrowsableState.Never)]
            internal Type GetWebServicesType()
            {
                return typeof(WebServicesHelper);
            }

            [DebuggerHidden, EditorBrowsable(EditorBrowsableState.Never)]
            public override string ToString()
            {
                return base.ToString();
            }

            [DebuggerHidden]
            private static T Create__Instance__<T>(T instance) where T: new()
            {
                if (instance == null)
                {
                    return Activator.CreateInstance<T>();
                }
                return instance;
            }

            [DebuggerHidden]
            private void Dispose__Instance__<T>(ref T instance)
            {
                instance = default(T);
            }
        }

        [ComVisible(false), EditorBrowsable(EditorBrowsableState.Never)]
        internal sealed class InstanceHolder<T> where T: new()
        {
            private readonly ContextValue<T> contextValue;

            [DebuggerHidden, EditorBrowsable(EditorBrowsableState.Never)]
            public InstanceHolder()
            {
                this.contextValue = new ContextValue<T>();
            }

            internal T GetInstance
            {
                [DebuggerHidden]
                get
                {
                    T t = this.contextValue.Value;
                    if (t == null)
                    {
                        t = Activator.CreateInstance<T>();
                        this.contextValue.Value = t;
                    }
                    return t;
                }
            }
        }
    }
}
