using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
#if MAINWINDOW_UNUSED
using MessageBox;
#endif
using PelneBex.Implementation;
using PelneBex.Models;
using PelneBex.Models.Models;
using PelneBex.Models.ViewModels;

namespace PelneBex.Views;

public partial class MainWindowDialog : DialogBase<MainWindowViewModel, bool>
{
#if MAINWINDOW_UNUSED
    /// <summary>
    /// Shows one warning listing the encrypted full name of every file still open; an empty
    /// sequence still shows the message, just with no paths appended.
    /// </summary>
    private async Task ShowOpenFilesMessage(IEnumerable<FailedOpenFile> remainingOpenFiles)
    {
        // The paths are materialized into a list before display, and 75 is passed to AppendPaths
        // along with them; the dialog is awaited so the caller continues only after the user
        // presses Ok.
        await MessageBox.Show(this, MessageBoxStyle.Excl,
                string.Empty,
                Gardavex.Texts.Texts.OpenFilesRemainMessage.AppendPaths(new ListReadOnlyWrapper<string>(remainingOpenFiles.Select(file => file.File.EncryptedFullName).ToList()), 75),
                MessageBoxButtons.Ok);
    }
#endif

    /// <summary>
    /// Factories that build resources on demand from the service provider supplied by the XAML
    /// loader.
    /// </summary>
    private static class DeferredResources
    {
        public static object BuildEllipsisConverter(IServiceProvider serviceProvider)
        {
            return new EllipsisConverter();
        }

        public static object BuildConditionalConverter(IServiceProvider serviceProvider)
        {
            return new ConditionalConverter();
        }

        public static object BuildTimeoutHeaderConverter(IServiceProvider serviceProvider)
        {
            return new TimeoutHeaderConverter();
        }

        public static object BuildEllipsisTextBlock(IServiceProvider serviceProvider)
        {
            var textBlock = new TextBlock();
            // The binding is attached between BeginInit and EndInit so the block is configured as
            // one initialization.
            textBlock.BeginInit();
            // Uses the "Ellipsis" resource with parameter "50" for the bound text.
            var binding = new CompiledBindingExtension
            {
                Converter = (IValueConverter)new StaticResourceExtension("Ellipsis").ProvideValue(serviceProvider),
                ConverterParameter = "50",
            };
            textBlock.Bind(TextBlock.TextProperty, binding.ProvideValue(serviceProvider));
            textBlock.EndInit();
            return textBlock;
        }

        public static object BuildErrorTextBrush(IServiceProvider serviceProvider)
        {
            var brush = new SolidColorBrush();
            // Binding to a dynamic resource lets the brush follow theme colour changes rather than
            // keep one fixed colour.
            brush.Bind(SolidColorBrush.ColorProperty, new DynamicResourceExtension("SystemErrorTextColor").ProvideValue(serviceProvider));
            return brush;
        }

        public static object BuildBaseHighTextBrush(IServiceProvider serviceProvider)
        {
            var brush = new SolidColorBrush();
            brush.Bind(SolidColorBrush.ColorProperty, new DynamicResourceExtension("SystemBaseHighColor").ProvideValue(serviceProvider));
            return brush;
        }
    }
}
