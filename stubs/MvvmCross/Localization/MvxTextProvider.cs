// Stand-in for MvvmCross.Localization and the ResxLocalization plugin (MvvmCross is not served here): texts from a .resx ResourceManager.
using System.Globalization;
using System.Resources;

namespace MvvmCross.Localization
{
    public interface IMvxTextProvider
    {
        string GetText(string namespaceKey, string typeKey, string name);
    }

    public interface IMvxLanguageBinder
    {
        string GetText(string entryKey);
        string GetText(string entryKey, params object[] args);
    }

    /// <summary>Looks texts up through the registered text provider under its namespace and type keys.</summary>
    public class MvxLanguageBinder : IMvxLanguageBinder
    {
        private readonly string _namespaceName;
        private readonly string _typeName;

        public MvxLanguageBinder(string namespaceName, string typeName)
        {
            _namespaceName = namespaceName;
            _typeName = typeName;
        }

        public string GetText(string entryKey)
            => Mvx.IoCProvider.Resolve<IMvxTextProvider>().GetText(_namespaceName, _typeName, entryKey);

        public string GetText(string entryKey, params object[] args)
            => string.Format(GetText(entryKey), args);
    }
}

namespace MvvmCross.Plugin.ResxLocalization
{
    using MvvmCross.Localization;

    /// <summary>The text under "Type.Name" if the resources have one, else under the plain name, in the current UI culture.</summary>
    public class MvxResxTextProvider : IMvxTextProvider
    {
        private readonly ResourceManager _resourceManager;

        public MvxResxTextProvider(ResourceManager resourceManager)
        {
            _resourceManager = resourceManager;
        }

        public string GetText(string namespaceKey, string typeKey, string name)
            => (string.IsNullOrEmpty(typeKey) ? null : _resourceManager.GetString($"{typeKey}.{name}", CultureInfo.CurrentUICulture))
               ?? _resourceManager.GetString(name, CultureInfo.CurrentUICulture);
    }
}
