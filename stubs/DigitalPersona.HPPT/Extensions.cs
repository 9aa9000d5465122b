// Stand-in for the host program's plug-in framework (DigitalPersona.HPPT), which is not ours and is
// not rebuilt: the contracts the plug-ins register against, with only the members they call.
using System;
using System.Collections.Generic;
using System.Reflection;
using Autofac.Builder;

namespace DigitalPersona.HPPT
{
    /// <summary>
    /// Anything the host places on its pages: tiles, menu items, consoles, wizard pages.
    /// </summary>
    public interface IExtension
    {
    }

    /// <summary>
    /// A page the host can navigate to by name.
    /// </summary>
    public interface INavigationExtension
    {
    }

    /// <summary>
    /// Places an extension under its parent (a page, a menu, a wizard), in Order.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ExtensionAttribute : Attribute
    {
        public ExtensionAttribute(string id, string parentId)
        {
            Id = id;
            ParentId = parentId;
        }

        public string Id { get; }

        public string ParentId { get; }

        public int Order { get; set; }
    }

    /// <summary>
    /// The metadata keys the host reads from each registration.
    /// </summary>
    public static class ExtensionMetadata
    {
        public const string Id = "Id";
        public const string ParentId = "ParentId";
        public const string Order = "Order";
        public const string NavigationTarget = "NavigationTarget";
    }

    public static class RegistrationExtensions
    {
        /// <summary>
        /// Takes the metadata from the registered type's [Extension].
        /// </summary>
        public static IRegistrationBuilder<TLimit, TActivatorData, TStyle> WithExtensionMetadata<TLimit, TActivatorData, TStyle>(
            this IRegistrationBuilder<TLimit, TActivatorData, TStyle> builder)
            where TActivatorData : ReflectionActivatorData
        {
            var attribute = builder.ActivatorData.ImplementationType.GetCustomAttribute<ExtensionAttribute>();
            if (attribute == null)
            {
                throw new InvalidOperationException(builder.ActivatorData.ImplementationType + " has no [Extension]");
            }

            return builder.WithExtensionMetadata(attribute.Id, attribute.ParentId, attribute.Order);
        }

        public static IRegistrationBuilder<TLimit, TActivatorData, TStyle> WithExtensionMetadata<TLimit, TActivatorData, TStyle>(
            this IRegistrationBuilder<TLimit, TActivatorData, TStyle> builder, string id, string parentId, int order)
        {
            return builder.WithMetadata(ExtensionMetadata.Id, id)
                          .WithMetadata(ExtensionMetadata.ParentId, parentId)
                          .WithMetadata(ExtensionMetadata.Order, order);
        }

        public static IRegistrationBuilder<TLimit, TActivatorData, TStyle> WithNavigationMetadata<TLimit, TActivatorData, TStyle>(
            this IRegistrationBuilder<TLimit, TActivatorData, TStyle> builder, string navigationTarget)
        {
            return builder.WithMetadata(ExtensionMetadata.NavigationTarget, navigationTarget);
        }

        /// <summary>
        /// Adds a plug-in assembly to those in which views are looked up, once.
        /// </summary>
        public static void RegisterAssembly(this ICollection<Assembly> assemblySource, Assembly assembly)
        {
            if (!assemblySource.Contains(assembly))
            {
                assemblySource.Add(assembly);
            }
        }
    }
}
