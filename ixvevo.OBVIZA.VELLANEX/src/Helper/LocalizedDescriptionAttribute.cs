using System;
using System.ComponentModel;
using System.Resources;

namespace ixvevo.OBVIZA.VELLANEX.Helper
{
    /// <summary>
    /// A description looked up by key in a strings resource, in the current UI culture.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        private readonly ResourceManager m_ResourceManager;
        private readonly string m_ResourceKey;

        public LocalizedDescriptionAttribute(string resourceKey, Type resourceType)
        {
            m_ResourceManager = new ResourceManager(resourceType);
            m_ResourceKey = resourceKey;
        }

        public override string Description
        {
            get { return m_ResourceManager.GetString(m_ResourceKey); }
        }
    }
}
