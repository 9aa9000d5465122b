// Example host: does the part of the host program that loads the plug-ins (the host itself is not
// ours). It builds the container from the plug-ins' Autofac modules, lists the extensions the home
// page, side menu and wizard would show, navigates to each target and activates it. No window is
// shown: the stand-in WindowManager opens none.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using Autofac;
using Autofac.Features.Metadata;
using Caliburn.Micro;
using DigitalPersona.HPPT;
using ixvevo.OBVIZA.CPR;
using ixvevo.OBVIZA.VELLANEX;

namespace Host
{
    public static class Program
    {
        /// <summary>
        /// Pages whose ParentId metadata equals this id make up the wizard. ReviewViewModel's
        /// Extension attribute carries the same id as its second argument.
        /// </summary>
        private const string WizardId = "BB2E9805-66DE-4592-83FE-D16484B7A08A";

        /// <summary>
        /// Host console | Host wizard [pin [biosPassword]]
        /// </summary>
        public static int Main(string[] args)
        {
            // Only an exact, case-sensitive "wizard" as the first argument selects the wizard.
            // Anything else, or no argument, runs the console listing.
            var wizard = args.Length > 0 && args[0] == "wizard";
            var builder = new ContainerBuilder();
            // A single instance, so every extension that asks for IWindowManager gets the same
            // one.
            builder.RegisterType<WindowManager>().As<IWindowManager>().SingleInstance();
            // Each mode registers its own pair of modules, so the container holds only that mode's
            // extensions.
            if (wizard)
            {
                builder.RegisterModule<CprCsmWizard>();
                builder.RegisterModule<VellanexCsmWizard>();
            }
            else
            {
                builder.RegisterModule<CprCsmModule>();
                builder.RegisterModule<VellanexCsmModule>();
            }

            using (var container = builder.Build())
            using (var scope = container.BeginLifetimeScope())
            {
                // Resolving the Meta wrapper keeps each extension's metadata (Order, Id, ParentId,
                // NavigationTarget) for sorting and lookup. ToList resolves every extension once,
                // and both runs use those same instances.
                var extensions = scope.Resolve<IEnumerable<Meta<IExtension>>>().ToList();
                if (wizard)
                {
                    RunWizard(extensions, args.Skip(1).ToArray());
                }
                else
                {
                    RunConsole(scope, extensions);
                }
            }

            return 0;
        }

        private static void RunConsole(ILifetimeScope scope, List<Meta<IExtension>> extensions)
        {
            var targets = new List<string>();
            // An extension without Order metadata gets a null key, which the default comparer
            // sorts first.
            foreach (var extension in extensions.OrderBy(e => GetMetadata(e, ExtensionMetadata.Order)))
            {
                string title = null;
                // A home tile's own NavigationTarget replaces the metadata value. Menu items and
                // headers keep the metadata one.
                var target = GetMetadata(extension, ExtensionMetadata.NavigationTarget) as string;
                var tile = extension.Value as HomeTileViewModel;
                var menu = extension.Value as SideMenuSubItemViewModel;
                var header = extension.Value as SideMenuHeaderItemViewModel;
                if (tile != null)
                {
                    title = tile.Title;
                    target = tile.NavigationTarget;
                }
                else if (menu != null)
                {
                    title = menu.Title;
                }
                else if (header != null)
                {
                    title = header.Title;
                }
                else
                {
                    // Other extension kinds, wizard pages included, are neither listed nor
                    // navigated to.
                    continue;
                }

                System.Console.WriteLine($"{extension.Value.GetType().Name,-28} title={title} target={target} order={GetMetadata(extension, ExtensionMetadata.Order)}");
                // Several items may share a target. Each target is visited once, in the order it
                // was first met.
                if (!targets.Contains(target))
                {
                    targets.Add(target);
                }
            }

            foreach (var target in targets)
            {
                // A target is looked up first as a named INavigationExtension, then as the
                // extension whose Id metadata equals it.
                object page = scope.IsRegisteredWithName<INavigationExtension>(target)
                    ? (object)scope.ResolveNamed<INavigationExtension>(target)
                    : extensions.FirstOrDefault(e => (string)GetMetadata(e, ExtensionMetadata.Id) == target)?.Value;
                System.Console.WriteLine();
                System.Console.WriteLine($"== {target}: {page?.GetType().FullName ?? "not found"}");
                (page as IActivate)?.Activate();
                // Activated before printing, so values set in OnActivate show.
                Print(page, "  ");
            }
        }

        private static void RunWizard(List<Meta<IExtension>> extensions, string[] input)
        {
            // Only pages parented under WizardId, in Order, as the wizard steps through them.
            foreach (var extension in extensions.Where(e => (string)GetMetadata(e, ExtensionMetadata.ParentId) == WizardId)
                                                .OrderBy(e => GetMetadata(e, ExtensionMetadata.Order)))
            {
                var page = extension.Value;
                System.Console.WriteLine($"== {page.GetType().FullName} (order {GetMetadata(extension, ExtensionMetadata.Order)})");
                (page as IActivate)?.Activate();
                // Without arguments the pages are printed as activated, with nothing typed.
                if (input.Length > 0)
                {
                    TypeInput(page, input);
                }

                // Printed before Deactivate(false), so the output shows the state after input.
                // False does not close the page.
                Print(page, "  ");
                (page as IDeactivate)?.Deactivate(false);
            }
        }

        /// <summary>
        /// Does what the user does on a page: ticks the enable box and types the PIN (twice) and
        /// the BIOS password into the page's password boxes.
        /// </summary>
        private static void TypeInput(object page, string[] input)
        {
            foreach (var property in page.GetType().GetProperties().Where(p => p.CanWrite))
            {
                if (property.PropertyType == typeof(bool) && property.Name.StartsWith("Enable", StringComparison.Ordinal))
                {
                    property.SetValue(page, true);
                }
                else if (property.PropertyType == typeof(SecureString))
                {
                    // Every SecureString property ending in "Pin" gets the first argument, so PIN
                    // and confirmation always match. Any other one gets the second argument, or
                    // empty text when there is none.
                    var text = property.Name.EndsWith("Pin", StringComparison.Ordinal) ? input[0] : input.Length > 1 ? input[1] : string.Empty;
                    var secure = new SecureString();
                    text.ToList().ForEach(secure.AppendChar);
                    property.SetValue(page, secure);
                }
            }
        }

        /// <summary>
        /// Prints what a page shows: its plain properties, and the names in its lists.
        /// </summary>
        private static void Print(object model, string indent)
        {
            if (model == null)
            {
                return;
            }

            // Indexers are skipped because GetValue would need index arguments. Sorting by name
            // keeps the output order stable.
            foreach (var property in model.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0).OrderBy(p => p.Name))
            {
                object value;
                try
                {
                    value = property.GetValue(model);
                }
                catch (Exception e)
                {
                    // A throwing getter prints the name of the inner exception type instead of its
                    // value, and printing goes on with the next property.
                    value = "<" + (e.InnerException ?? e).GetType().Name + ">";
                }

                var type = property.PropertyType;
                // Nullable value types print like plain values.
                if (type.IsPrimitive || type.IsEnum || type == typeof(string) || Nullable.GetUnderlyingType(type) != null)
                {
                    System.Console.WriteLine($"{indent}{property.Name} = {value}");
                }
                else if (value is IEnumerable items && !(value is SecureString))
                {
                    // Each item shows its Name property when it has one, otherwise the item
                    // itself.
                    var names = items.Cast<object>().Select(i => i?.GetType().GetProperty("Name")?.GetValue(i) ?? i).ToList();
                    System.Console.WriteLine($"{indent}{property.Name} = [{string.Join(", ", names)}]");
                }
                else if (value is PropertyChangedBase)
                {
                    System.Console.WriteLine($"{indent}{property.Name}:");
                    // Nested view models print one level deeper.
                    Print(value, indent + "  ");
                }
            }
        }

        private static object GetMetadata(Meta<IExtension> extension, string key)
        {
            object value;
            // A missing key reads as null instead of throwing.
            return extension.Metadata.TryGetValue(key, out value) ? value : null;
        }
    }
}
