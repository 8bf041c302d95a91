/*
 * Supplies the binding system with cached property descriptors for view-model members and static
 * text values. Each public method builds an IPropertyInfo on its first call from four things: a
 * name, a static read delegate, an optional write delegate and a declared type. It stores that
 * descriptor in a numbered field, so later calls return the same instance. The read delegates cast
 * the untyped target to one concrete view-model type, or ignore the target when the value comes
 * from a static member. Write delegates exist only for members a view may assign back, and they
 * cast or unbox the incoming value to the member's type.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Avalonia;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Styling;
using Avalonia.Data;
using Avalonia.Data.Core;
using Avalonia.Data.Core.Plugins;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Avalonia.Animation;
using Avalonia.Animation.Easings;

namespace CompiledAvaloniaXaml
{
    #nullable disable
    internal partial class XamlIlHelpers
    {
        /// <summary>
        /// Ignores its argument and returns the static DropOrPasteTitle text, so the binding yields
        /// the same string whatever target it passes, including null.
        /// </summary>
        private static object ReadDropOrPasteTitle(object c) { return Gardavex.Texts.Texts.DropOrPasteTitle; }
        public static IPropertyInfo DropOrPasteTitleProperty()
        {
            // The field stays null until the first call. After that every call returns the
            // identical instance, so two lookups compare equal by reference and no second
            // descriptor is allocated.
            if (cachedPropertyInfo308 is not null) return cachedPropertyInfo308;
            // Passing null as the setter makes the descriptor read-only, so a two-way binding
            // cannot push a value back into the static text. The declared type tells the binding
            // system the value type without calling the reader.
            cachedPropertyInfo308 = new ClrPropertyInfo("DropOrPasteTitle", ReadDropOrPasteTitle, null, typeof(string));
            return cachedPropertyInfo308;
        }
        /// <summary>
        /// The cast throws InvalidCastException when the target is not a MainWindowViewModel, and a
        /// null target throws NullReferenceException on the member access. The data context at the
        /// binding site must therefore be of this exact type or derive from it.
        /// </summary>
        private static object ReadMainCancelCommand(object c) { return ((global::PelneBex.Models.ViewModels.MainWindowViewModel)c).CancelCommand; }
        public static IPropertyInfo MainCancelCommandProperty()
        {
            if (cachedPropertyInfo309 is not null) return cachedPropertyInfo309;
            // The declared type names the full ReactiveCommand with RxVoid as both input and
            // output, which matches what the reader returns for CancelCommand.
            cachedPropertyInfo309 = new ClrPropertyInfo("CancelCommand", ReadMainCancelCommand, null, typeof(ReactiveUI.ReactiveCommand<ReactiveUI.Primitives.RxVoid, ReactiveUI.Primitives.RxVoid>));
            return cachedPropertyInfo309;
        }
        /// <summary>
        /// BusyCancellation is one of the few main-window members with both a reader and a writer,
        /// and both cast the target to MainWindowViewModel.
        /// </summary>
        private static object ReadBusyCancellation(object c) { return ((global::PelneBex.Models.ViewModels.MainWindowViewModel)c).BusyCancellation; }
        /// <summary>
        /// Casting d to CancellationTokenSource lets null through, so a binding can clear the
        /// property. A value of any other type throws InvalidCastException before anything is
        /// assigned.
        /// </summary>
        private static void WriteBusyCancellation(object c, object d) { ((global::PelneBex.Models.ViewModels.MainWindowViewModel)c).BusyCancellation = (global::System.Threading.CancellationTokenSource)d; }
        public static IPropertyInfo BusyCancellationProperty()
        {
            if (cachedPropertyInfo310 is not null) return cachedPropertyInfo310;
            // Unlike the command descriptors around it, this one passes a writer, so bindings may
            // assign the property as well as read it.
            cachedPropertyInfo310 = new ClrPropertyInfo("BusyCancellation", ReadBusyCancellation, WriteBusyCancellation, typeof(global::System.Threading.CancellationTokenSource));
            return cachedPropertyInfo310;
        }
        /// <summary>
        /// Reads EzTitle from a MessageBoxViewModel target. The reader casts before the member
        /// access, so the same failures on a wrong or null target apply as for the main-window
        /// readers.
        /// </summary>
        private static object ReadMessageBoxEzTitle(object c) { return ((global::PelneBex.Models.ViewModels.MessageBoxViewModel)c).EzTitle; }
        public static IPropertyInfo MessageBoxEzTitleProperty()
        {
            if (cachedPropertyInfo311 is not null) return cachedPropertyInfo311;
            cachedPropertyInfo311 = new ClrPropertyInfo("EzTitle", ReadMessageBoxEzTitle, null, typeof(string));
            return cachedPropertyInfo311;
        }
        /// <summary>
        /// The bool? value is boxed on return. A null value comes back as a null object rather than
        /// false, so a consumer that needs a plain bool must handle null itself.
        /// </summary>
        private static object ReadMessageBoxShowDontShowAgain(object c) { return ((global::PelneBex.Models.ViewModels.MessageBoxViewModel)c).ShowDontShowAgain; }
        public static IPropertyInfo MessageBoxShowDontShowAgainProperty()
        {
            if (cachedPropertyInfo312 is not null) return cachedPropertyInfo312;
            // There is no writer, so a view can show or hide content based on ShowDontShowAgain
            // but cannot change it.
            cachedPropertyInfo312 = new ClrPropertyInfo("ShowDontShowAgain", ReadMessageBoxShowDontShowAgain, null, typeof(bool?));
            return cachedPropertyInfo312;
        }
        /// <summary>
        /// Another static text reader. The target is never cast, so this descriptor works under any
        /// data context.
        /// </summary>
        private static object ReadDontShowAgainText(object c) { return Gardavex.Texts.Texts.DontShowAgain; }
        public static IPropertyInfo DontShowAgainTextProperty()
        {
            if (cachedPropertyInfo313 is not null) return cachedPropertyInfo313;
            // The descriptor's name is DontShowAgain, which differs from the method name. Bindings
            // match on this string, not on the method that produced it.
            cachedPropertyInfo313 = new ClrPropertyInfo("DontShowAgain", ReadDontShowAgainText, null, typeof(string));
            return cachedPropertyInfo313;
        }
        private static object ReadMessageBoxDontShowAgainCheckBox(object c) { return ((global::PelneBex.Models.ViewModels.MessageBoxViewModel)c).DontShowAgainCheckBox; }
        /// <summary>
        /// Unboxing to Nullable&lt;bool&gt; turns a boxed true into true and a null into null. A
        /// boxed value of another type, such as a string, throws InvalidCastException.
        /// </summary>
        private static void WriteMessageBoxDontShowAgainCheckBox(object c, object d) { ((global::PelneBex.Models.ViewModels.MessageBoxViewModel)c).DontShowAgainCheckBox = (global::System.Nullable<global::System.Boolean>)d; }
        public static IPropertyInfo MessageBoxDontShowAgainCheckBoxProperty()
        {
            if (cachedPropertyInfo314 is not null) return cachedPropertyInfo314;
            // With both delegates present, a two-way binding on a checkbox can store the user's
            // choice back into DontShowAgainCheckBox.
            cachedPropertyInfo314 = new ClrPropertyInfo("DontShowAgainCheckBox", ReadMessageBoxDontShowAgainCheckBox, WriteMessageBoxDontShowAgainCheckBox, typeof(bool?));
            return cachedPropertyInfo314;
        }
        /// <summary>
        /// The target here must be a ProgressSplashDialogViewModel, a different type from the
        /// sign-in dialog whose property shares the name Title.
        /// </summary>
        private static object ReadProgressSplashTitle(object c) { return ((global::PelneBex.Models.ViewModels.ProgressSplashDialogViewModel)c).Title; }
        /// <summary>
        /// The string cast accepts null, so a binding can clear the title. A non-string value
        /// throws InvalidCastException.
        /// </summary>
        private static void WriteProgressSplashTitle(object c, object d) { ((global::PelneBex.Models.ViewModels.ProgressSplashDialogViewModel)c).Title = (string)d; }
        public static IPropertyInfo ProgressSplashTitleProperty()
        {
            if (cachedPropertyInfo315 is not null) return cachedPropertyInfo315;
            // This name matches SignInTitleProperty, yet the two are separate cached instances
            // because their readers cast to different types. Swapping one for the other would
            // compile but throw when read.
            cachedPropertyInfo315 = new ClrPropertyInfo("Title", ReadProgressSplashTitle, WriteProgressSplashTitle, typeof(string));
            return cachedPropertyInfo315;
        }
        /// <summary>
        /// The reader and writer for the sign-in dialog's Title both cast to SignInDialogViewModel.
        /// </summary>
        private static object ReadSignInTitle(object c) { return ((global::PelneBex.Models.ViewModels.SignInDialogViewModel)c).Title; }
        private static void WriteSignInTitle(object c, object d) { ((global::PelneBex.Models.ViewModels.SignInDialogViewModel)c).Title = (string)d; }
        public static IPropertyInfo SignInTitleProperty()
        {
            if (cachedPropertyInfo316 is not null) return cachedPropertyInfo316;
            // This descriptor is writable like the splash title. Its cache field, 316, is distinct
            // from the splash title's 315, so resetting one leaves the other intact.
            cachedPropertyInfo316 = new ClrPropertyInfo("Title", ReadSignInTitle, WriteSignInTitle, typeof(string));
            return cachedPropertyInfo316;
        }
        /// <summary>
        /// IsEnabled is boxed as bool?. With no writer, the view can only observe it.
        /// </summary>
        private static object ReadSignInIsEnabled(object c) { return ((global::PelneBex.Models.ViewModels.SignInDialogViewModel)c).IsEnabled; }
        public static IPropertyInfo SignInIsEnabledProperty()
        {
            if (cachedPropertyInfo317 is not null) return cachedPropertyInfo317;
            // Declaring the type as bool? rather than bool lets the binding system expect a
            // possibly null value here.
            cachedPropertyInfo317 = new ClrPropertyInfo("IsEnabled", ReadSignInIsEnabled, null, typeof(bool?));
            return cachedPropertyInfo317;
        }
        /// <summary>
        /// The sign-in heading comes from the static text class, so it does not depend on any
        /// SignInDialogViewModel state.
        /// </summary>
        private static object ReadSignInHeadingText(object c) { return Gardavex.Texts.Texts.SignInHeading; }
        public static IPropertyInfo SignInHeadingTextProperty()
        {
            if (cachedPropertyInfo318 is not null) return cachedPropertyInfo318;
            cachedPropertyInfo318 = new ClrPropertyInfo("SignInHeading", ReadSignInHeadingText, null, typeof(string));
            return cachedPropertyInfo318;
        }
        /// <summary>
        /// Returns the sign-in dialog's HelpCommand. Each dialog type has its own help reader,
        /// because each reader casts to one specific view model.
        /// </summary>
        private static object ReadSignInHelpCommand(object c) { return ((global::PelneBex.Models.ViewModels.SignInDialogViewModel)c).HelpCommand; }
        public static IPropertyInfo SignInHelpCommandProperty()
        {
            if (cachedPropertyInfo319 is not null) return cachedPropertyInfo319;
            // The command type takes RxVoid in and gives RxVoid out, so executing it from a view
            // passes no meaningful parameter and yields no usable result.
            cachedPropertyInfo319 = new ClrPropertyInfo("HelpCommand", ReadSignInHelpCommand, null, typeof(ReactiveUI.ReactiveCommand<ReactiveUI.Primitives.RxVoid, ReactiveUI.Primitives.RxVoid>));
            return cachedPropertyInfo319;
        }
        /// <summary>
        /// Static tooltip text; the target is never touched.
        /// </summary>
        private static object ReadToolTipSignInMoreText(object c) { return Gardavex.Texts.Texts.ToolTipSignInMore; }
        public static IPropertyInfo ToolTipSignInMoreTextProperty()
        {
            if (cachedPropertyInfo320 is not null) return cachedPropertyInfo320;
            cachedPropertyInfo320 = new ClrPropertyInfo("ToolTipSignInMore", ReadToolTipSignInMoreText, null, typeof(string));
            return cachedPropertyInfo320;
        }
        /// <summary>
        /// AlreadySignedIn is read-only from the view's side, and its null, true and false states
        /// all pass through as a boxed bool?.
        /// </summary>
        private static object ReadSignInAlreadySignedIn(object c) { return ((global::PelneBex.Models.ViewModels.SignInDialogViewModel)c).AlreadySignedIn; }
        public static IPropertyInfo SignInAlreadySignedInProperty()
        {
            if (cachedPropertyInfo321 is not null) return cachedPropertyInfo321;
            cachedPropertyInfo321 = new ClrPropertyInfo("AlreadySignedIn", ReadSignInAlreadySignedIn, null, typeof(bool?));
            return cachedPropertyInfo321;
        }
        /// <summary>
        /// The descriptor name is DialogValidationAlreadySignedIn, matching the static member,
        /// while the method name carries a SignIn prefix.
        /// </summary>
        private static object ReadSignInValidationAlreadySignedInText(object c) { return Gardavex.Texts.Texts.DialogValidationAlreadySignedIn; }
        public static IPropertyInfo SignInValidationAlreadySignedInTextProperty()
        {
            if (cachedPropertyInfo322 is not null) return cachedPropertyInfo322;
            cachedPropertyInfo322 = new ClrPropertyInfo("DialogValidationAlreadySignedIn", ReadSignInValidationAlreadySignedInText, null, typeof(string));
            return cachedPropertyInfo322;
        }
        /// <summary>
        /// The name CancelCommand is the same as in MainCancelCommandProperty, but this reader
        /// casts to SignInDialogViewModel. Using the wrong descriptor for a data context throws
        /// InvalidCastException at read time.
        /// </summary>
        private static object ReadSignInCancelCommand(object c) { return ((global::PelneBex.Models.ViewModels.SignInDialogViewModel)c).CancelCommand; }
        public static IPropertyInfo SignInCancelCommandProperty()
        {
            if (cachedPropertyInfo323 is not null) return cachedPropertyInfo323;
            cachedPropertyInfo323 = new ClrPropertyInfo("CancelCommand", ReadSignInCancelCommand, null, typeof(ReactiveUI.ReactiveCommand<ReactiveUI.Primitives.RxVoid, ReactiveUI.Primitives.RxVoid>));
            return cachedPropertyInfo323;
        }
        /// <summary>
        /// Returns the collection object itself, so items added to or removed from it reach the
        /// view through the collection's own change notifications.
        /// </summary>
        private static object ReadSignInUserDisplayNames(object c) { return ((global::PelneBex.Models.ViewModels.SignInDialogViewModel)c).UserDisplayNames; }
        /// <summary>
        /// The writer replaces the whole collection. The cast accepts null or an
        /// ObservableCollection&lt;string&gt;, while a List&lt;string&gt; throws
        /// InvalidCastException because it is not that type.
        /// </summary>
        private static void WriteSignInUserDisplayNames(object c, object d) { ((global::PelneBex.Models.ViewModels.SignInDialogViewModel)c).UserDisplayNames = (global::System.Collections.ObjectModel.ObservableCollection<System.String>)d; }
        public static IPropertyInfo SignInUserDisplayNamesProperty()
        {
            if (cachedPropertyInfo324 is not null) return cachedPropertyInfo324;
            cachedPropertyInfo324 = new ClrPropertyInfo("UserDisplayNames", ReadSignInUserDisplayNames, WriteSignInUserDisplayNames, typeof(global::System.Collections.ObjectModel.ObservableCollection<System.String>));
            return cachedPropertyInfo324;
        }
        /// <summary>
        /// SelectedUser is an int and is boxed on each read, so every read allocates a new box.
        /// </summary>
        private static object ReadSignInSelectedUser(object c) { return ((global::PelneBex.Models.ViewModels.SignInDialogViewModel)c).SelectedUser; }
        /// <summary>
        /// The (System.Int32) cast unboxes exactly. A boxed 2 works, but a boxed 2L (long) throws
        /// InvalidCastException, and null throws NullReferenceException, because int cannot hold
        /// null.
        /// </summary>
        private static void WriteSignInSelectedUser(object c, object d) { ((global::PelneBex.Models.ViewModels.SignInDialogViewModel)c).SelectedUser = (System.Int32)d; }
        public static IPropertyInfo SignInSelectedUserProperty()
        {
            if (cachedPropertyInfo325 is not null) return cachedPropertyInfo325;
            // Declared as plain int, so the binding system knows the value can never be null on
            // the way in.
            cachedPropertyInfo325 = new ClrPropertyInfo("SelectedUser", ReadSignInSelectedUser, WriteSignInSelectedUser, typeof(int));
            return cachedPropertyInfo325;
        }
        /// <summary>
        /// ShowEmergencyReset is read and written as bool?, with the same unboxing rules as the
        /// other nullable flags in this class.
        /// </summary>
        private static object ReadSignInShowEmergencyReset(object c) { return ((global::PelneBex.Models.ViewModels.SignInDialogViewModel)c).ShowEmergencyReset; }
        private static void WriteSignInShowEmergencyReset(object c, object d) { ((global::PelneBex.Models.ViewModels.SignInDialogViewModel)c).ShowEmergencyReset = (global::System.Nullable<global::System.Boolean>)d; }
        public static IPropertyInfo SignInShowEmergencyResetProperty()
        {
            if (cachedPropertyInfo326 is not null) return cachedPropertyInfo326;
            // Both delegates are supplied, so the flag can be toggled from the view as well as
            // read.
            cachedPropertyInfo326 = new ClrPropertyInfo("ShowEmergencyReset", ReadSignInShowEmergencyReset, WriteSignInShowEmergencyReset, typeof(bool?));
            return cachedPropertyInfo326;
        }
        /// <summary>
        /// MultiUsers has only a reader, so a view can react to it but never set it.
        /// </summary>
        private static object ReadSignInMultiUsers(object c) { return ((global::PelneBex.Models.ViewModels.SignInDialogViewModel)c).MultiUsers; }
        public static IPropertyInfo SignInMultiUsersProperty()
        {
            if (cachedPropertyInfo327 is not null) return cachedPropertyInfo327;
            cachedPropertyInfo327 = new ClrPropertyInfo("MultiUsers", ReadSignInMultiUsers, null, typeof(bool?));
            return cachedPropertyInfo327;
        }
        /// <summary>
        /// PasswordChar is typed as string rather than char, so the view receives and returns a
        /// string.
        /// </summary>
        private static object ReadSignInPasswordChar(object c) { return ((global::PelneBex.Models.ViewModels.SignInDialogViewModel)c).PasswordChar; }
        /// <summary>
        /// A null or empty string passes the cast and is stored as given, with no check here.
        /// </summary>
        private static void WriteSignInPasswordChar(object c, object d) { ((global::PelneBex.Models.ViewModels.SignInDialogViewModel)c).PasswordChar = (string)d; }
        public static IPropertyInfo SignInPasswordCharProperty()
        {
            if (cachedPropertyInfo328 is not null) return cachedPropertyInfo328;
            cachedPropertyInfo328 = new ClrPropertyInfo("PasswordChar", ReadSignInPasswordChar, WriteSignInPasswordChar, typeof(string));
            return cachedPropertyInfo328;
        }
        /// <summary>
        /// Returns the current Password string from the sign-in view model.
        /// </summary>
        private static object ReadSignInPassword(object c) { return ((global::PelneBex.Models.ViewModels.SignInDialogViewModel)c).Password; }
        /// <summary>
        /// The writer stores whatever string the view sends, including an empty string or null, so
        /// checks on the value have to happen in the view model.
        /// </summary>
        private static void WriteSignInPassword(object c, object d) { ((global::PelneBex.Models.ViewModels.SignInDialogViewModel)c).Password = (string)d; }
        public static IPropertyInfo SignInPasswordProperty()
        {
            if (cachedPropertyInfo329 is not null) return cachedPropertyInfo329;
            cachedPropertyInfo329 = new ClrPropertyInfo("Password", ReadSignInPassword, WriteSignInPassword, typeof(string));
            return cachedPropertyInfo329;
        }
        /// <summary>
        /// ShowingPassword is paired with the show/hide command below. Both are exposed, but only
        /// this one is writable.
        /// </summary>
        private static object ReadSignInShowingPassword(object c) { return ((global::PelneBex.Models.ViewModels.SignInDialogViewModel)c).ShowingPassword; }
        private static void WriteSignInShowingPassword(object c, object d) { ((global::PelneBex.Models.ViewModels.SignInDialogViewModel)c).ShowingPassword = (global::System.Nullable<global::System.Boolean>)d; }
        public static IPropertyInfo SignInShowingPasswordProperty()
        {
            if (cachedPropertyInfo330 is not null) return cachedPropertyInfo330;
            cachedPropertyInfo330 = new ClrPropertyInfo("ShowingPassword", ReadSignInShowingPassword, WriteSignInShowingPassword, typeof(bool?));
            return cachedPropertyInfo330;
        }
        /// <summary>
        /// The reader returns the command object. Whether it can execute is decided by the command,
        /// not by this descriptor.
        /// </summary>
        private static object ReadSignInShowHidePasswordCommand(object c) { return ((global::PelneBex.Models.ViewModels.SignInDialogViewModel)c).ShowHidePasswordCommand; }
        public static IPropertyInfo SignInShowHidePasswordCommandProperty()
        {
            if (cachedPropertyInfo331 is not null) return cachedPropertyInfo331;
            // This command's output type is bool? rather than RxVoid, and the declared type spells
            // that out so it matches what the reader returns.
            cachedPropertyInfo331 = new ClrPropertyInfo("ShowHidePasswordCommand", ReadSignInShowHidePasswordCommand, null, typeof(ReactiveUI.ReactiveCommand<ReactiveUI.Primitives.RxVoid, bool?>));
            return cachedPropertyInfo331;
        }
        /// <summary>
        /// Error is read and written as a string on the sign-in view model.
        /// </summary>
        private static object ReadSignInError(object c) { return ((global::PelneBex.Models.ViewModels.SignInDialogViewModel)c).Error; }
        /// <summary>
        /// A binding can clear the error by writing null, which the string cast lets through.
        /// </summary>
        private static void WriteSignInError(object c, object d) { ((global::PelneBex.Models.ViewModels.SignInDialogViewModel)c).Error = (string)d; }
        public static IPropertyInfo SignInErrorProperty()
        {
            if (cachedPropertyInfo332 is not null) return cachedPropertyInfo332;
            cachedPropertyInfo332 = new ClrPropertyInfo("Error", ReadSignInError, WriteSignInError, typeof(string));
            return cachedPropertyInfo332;
        }
        /// <summary>
        /// The descriptor name MessageTextForgotPassword is taken from the static member, not from
        /// the method name.
        /// </summary>
        private static object ReadForgotPasswordMessageText(object c) { return Gardavex.Texts.Texts.MessageTextForgotPassword; }
        public static IPropertyInfo ForgotPasswordMessageTextProperty()
        {
            if (cachedPropertyInfo333 is not null) return cachedPropertyInfo333;
            cachedPropertyInfo333 = new ClrPropertyInfo("MessageTextForgotPassword", ReadForgotPasswordMessageText, null, typeof(string));
            return cachedPropertyInfo333;
        }
        /// <summary>
        /// The forgot-password command uses RxVoid for both input and output, the same as the help
        /// and cancel commands.
        /// </summary>
        private static object ReadSignInForgotPasswordCommand(object c) { return ((global::PelneBex.Models.ViewModels.SignInDialogViewModel)c).ForgotPasswordCommand; }
        public static IPropertyInfo SignInForgotPasswordCommandProperty()
        {
            if (cachedPropertyInfo334 is not null) return cachedPropertyInfo334;
            cachedPropertyInfo334 = new ClrPropertyInfo("ForgotPasswordCommand", ReadSignInForgotPasswordCommand, null, typeof(ReactiveUI.ReactiveCommand<ReactiveUI.Primitives.RxVoid, ReactiveUI.Primitives.RxVoid>));
            return cachedPropertyInfo334;
        }
        /// <summary>
        /// PasswordTriesLeft is boxed as int and is read-only, so the view can display the count
        /// but cannot reset it.
        /// </summary>
        private static object ReadSignInPasswordTriesLeft(object c) { return ((global::PelneBex.Models.ViewModels.SignInDialogViewModel)c).PasswordTriesLeft; }
        public static IPropertyInfo SignInPasswordTriesLeftProperty()
        {
            if (cachedPropertyInfo335 is not null) return cachedPropertyInfo335;
            cachedPropertyInfo335 = new ClrPropertyInfo("PasswordTriesLeft", ReadSignInPasswordTriesLeft, null, typeof(int));
            return cachedPropertyInfo335;
        }
        /// <summary>
        /// Cultures is a List&lt;string&gt;, which raises no change notifications. Edits made to
        /// the list in place will not reach the view unless the whole property is replaced.
        /// </summary>
        private static object ReadSignInCultures(object c) { return ((global::PelneBex.Models.ViewModels.SignInDialogViewModel)c).Cultures; }
        /// <summary>
        /// The cast accepts null or a List&lt;string&gt;. An ObservableCollection&lt;string&gt;
        /// throws InvalidCastException, because it does not derive from List&lt;string&gt;.
        /// </summary>
        private static void WriteSignInCultures(object c, object d) { ((global::PelneBex.Models.ViewModels.SignInDialogViewModel)c).Cultures = (global::System.Collections.Generic.List<System.String>)d; }
        public static IPropertyInfo SignInCulturesProperty()
        {
            if (cachedPropertyInfo336 is not null) return cachedPropertyInfo336;
            cachedPropertyInfo336 = new ClrPropertyInfo("Cultures", ReadSignInCultures, WriteSignInCultures, typeof(global::System.Collections.Generic.List<System.String>));
            return cachedPropertyInfo336;
        }
        /// <summary>
        /// SelectedCulture is an int, so the same unboxing rules as for SelectedUser apply.
        /// </summary>
        private static object ReadSignInSelectedCulture(object c) { return ((global::PelneBex.Models.ViewModels.SignInDialogViewModel)c).SelectedCulture; }
        /// <summary>
        /// The unboxing is exact: a boxed int such as 0 works, while a boxed short or a null
        /// throws.
        /// </summary>
        private static void WriteSignInSelectedCulture(object c, object d) { ((global::PelneBex.Models.ViewModels.SignInDialogViewModel)c).SelectedCulture = (System.Int32)d; }
        public static IPropertyInfo SignInSelectedCultureProperty()
        {
            if (cachedPropertyInfo337 is not null) return cachedPropertyInfo337;
            cachedPropertyInfo337 = new ClrPropertyInfo("SelectedCulture", ReadSignInSelectedCulture, WriteSignInSelectedCulture, typeof(int));
            return cachedPropertyInfo337;
        }
        /// <summary>
        /// Returns the sign-in command, which is declared with a bool result.
        /// </summary>
        private static object ReadSignInDoSignInCommand(object c) { return ((global::PelneBex.Models.ViewModels.SignInDialogViewModel)c).DoSignInCommand; }
        public static IPropertyInfo SignInDoSignInCommandProperty()
        {
            if (cachedPropertyInfo338 is not null) return cachedPropertyInfo338;
            // The output type is non-nullable bool, unlike the show/hide command's bool?. This
            // declared type has to match the command's real generic arguments.
            cachedPropertyInfo338 = new ClrPropertyInfo("DoSignInCommand", ReadSignInDoSignInCommand, null, typeof(ReactiveUI.ReactiveCommand<ReactiveUI.Primitives.RxVoid, bool>));
            return cachedPropertyInfo338;
        }
        /// <summary>
        /// Static reset-button caption that ignores the target.
        /// </summary>
        private static object ReadButtonResetText(object c) { return Gardavex.Texts.Texts.ButtonReset; }
        public static IPropertyInfo ButtonResetTextProperty()
        {
            if (cachedPropertyInfo339 is not null) return cachedPropertyInfo339;
            cachedPropertyInfo339 = new ClrPropertyInfo("ButtonReset", ReadButtonResetText, null, typeof(string));
            return cachedPropertyInfo339;
        }
        /// <summary>
        /// Static emergency-reset tooltip that ignores the target.
        /// </summary>
        private static object ReadToolTipEmergencyResetText(object c) { return Gardavex.Texts.Texts.ToolTipEmergencyReset; }
        public static IPropertyInfo ToolTipEmergencyResetTextProperty()
        {
            if (cachedPropertyInfo340 is not null) return cachedPropertyInfo340;
            cachedPropertyInfo340 = new ClrPropertyInfo("ToolTipEmergencyReset", ReadToolTipEmergencyResetText, null, typeof(string));
            return cachedPropertyInfo340;
        }
        /// <summary>
        /// Read-only access to EmergencyResetCommand. Its ShowEmergencyReset flag above is a
        /// separate, writable member.
        /// </summary>
        private static object ReadSignInEmergencyResetCommand(object c) { return ((global::PelneBex.Models.ViewModels.SignInDialogViewModel)c).EmergencyResetCommand; }
        public static IPropertyInfo SignInEmergencyResetCommandProperty()
        {
            if (cachedPropertyInfo341 is not null) return cachedPropertyInfo341;
            cachedPropertyInfo341 = new ClrPropertyInfo("EmergencyResetCommand", ReadSignInEmergencyResetCommand, null, typeof(ReactiveUI.ReactiveCommand<ReactiveUI.Primitives.RxVoid, ReactiveUI.Primitives.RxVoid>));
            return cachedPropertyInfo341;
        }
        /// <summary>
        /// Always returns false, whatever the target is, including null, so any binding through
        /// this descriptor sees the scale-factor feature as unsupported.
        /// </summary>
        private static object ReadSupportsScaleFactor(object c) { return false; }
        public static IPropertyInfo SupportsScaleFactorProperty()
        {
            if (cachedPropertyInfo342 is not null) return cachedPropertyInfo342;
            // Declared as plain bool, which matches the constant the reader boxes.
            cachedPropertyInfo342 = new ClrPropertyInfo("SupportsScaleFactor", ReadSupportsScaleFactor, null, typeof(bool));
            return cachedPropertyInfo342;
        }
        /// <summary>
        /// The scale-factor commands are among the few command descriptors here that also have a
        /// writer.
        /// </summary>
        private static object ReadSignInDecreaseScaleFactorCommand(object c) { return ((global::PelneBex.Models.ViewModels.SignInDialogViewModel)c).DecreaseScaleFactorCommand; }
        /// <summary>
        /// The cast requires exactly ReactiveCommand&lt;RxVoid, RxVoid&gt;. null passes and clears
        /// the command, while any other command type throws InvalidCastException.
        /// </summary>
        private static void WriteSignInDecreaseScaleFactorCommand(object c, object d) { ((global::PelneBex.Models.ViewModels.SignInDialogViewModel)c).DecreaseScaleFactorCommand = (global::ReactiveUI.ReactiveCommand<global::ReactiveUI.Primitives.RxVoid, global::ReactiveUI.Primitives.RxVoid>)d; }
        public static IPropertyInfo SignInDecreaseScaleFactorCommandProperty()
        {
            if (cachedPropertyInfo343 is not null) return cachedPropertyInfo343;
            cachedPropertyInfo343 = new ClrPropertyInfo("DecreaseScaleFactorCommand", ReadSignInDecreaseScaleFactorCommand, WriteSignInDecreaseScaleFactorCommand, typeof(ReactiveUI.ReactiveCommand<ReactiveUI.Primitives.RxVoid, ReactiveUI.Primitives.RxVoid>));
            return cachedPropertyInfo343;
        }
        /// <summary>
        /// This mirrors the decrease command, with its own reader, writer and cache field 344.
        /// </summary>
        private static object ReadSignInIncreaseScaleFactorCommand(object c) { return ((global::PelneBex.Models.ViewModels.SignInDialogViewModel)c).IncreaseScaleFactorCommand; }
        private static void WriteSignInIncreaseScaleFactorCommand(object c, object d) { ((global::PelneBex.Models.ViewModels.SignInDialogViewModel)c).IncreaseScaleFactorCommand = (global::ReactiveUI.ReactiveCommand<global::ReactiveUI.Primitives.RxVoid, global::ReactiveUI.Primitives.RxVoid>)d; }
        public static IPropertyInfo SignInIncreaseScaleFactorCommandProperty()
        {
            if (cachedPropertyInfo344 is not null) return cachedPropertyInfo344;
            // Both delegates are supplied, so a binding can replace the command instance as well
            // as read it.
            cachedPropertyInfo344 = new ClrPropertyInfo("IncreaseScaleFactorCommand", ReadSignInIncreaseScaleFactorCommand, WriteSignInIncreaseScaleFactorCommand, typeof(ReactiveUI.ReactiveCommand<ReactiveUI.Primitives.RxVoid, ReactiveUI.Primitives.RxVoid>));
            return cachedPropertyInfo344;
        }
        /// <summary>
        /// Static dialog title text for the combine-shares dialog.
        /// </summary>
        private static object ReadDialogTitleCombineSharesText(object c) { return Gardavex.Texts.Texts.DialogTitleCombineShares; }
        public static IPropertyInfo DialogTitleCombineSharesTextProperty()
        {
            if (cachedPropertyInfo345 is not null) return cachedPropertyInfo345;
            cachedPropertyInfo345 = new ClrPropertyInfo("DialogTitleCombineShares", ReadDialogTitleCombineSharesText, null, typeof(string));
            return cachedPropertyInfo345;
        }
        /// <summary>
        /// This reader casts to Slip39CombineSharesDialogViewModel, so it differs from the sign-in
        /// help reader even though both read HelpCommand.
        /// </summary>
        private static object ReadSlip39CombineHelpCommand(object c) { return ((global::PelneBex.Models.ViewModels.Slip39CombineSharesDialogViewModel)c).HelpCommand; }
        public static IPropertyInfo Slip39CombineHelpCommandProperty()
        {
            if (cachedPropertyInfo346 is not null) return cachedPropertyInfo346;
            cachedPropertyInfo346 = new ClrPropertyInfo("HelpCommand", ReadSlip39CombineHelpCommand, null, typeof(ReactiveUI.ReactiveCommand<ReactiveUI.Primitives.RxVoid, ReactiveUI.Primitives.RxVoid>));
            return cachedPropertyInfo346;
        }
        /// <summary>
        /// Static tooltip text for the combine-shares dialog; the target is ignored.
        /// </summary>
        private static object ReadToolTipCombineSharesMoreText(object c) { return Gardavex.Texts.Texts.ToolTipCombineSharesMore; }
        public static IPropertyInfo ToolTipCombineSharesMoreTextProperty()
        {
            if (cachedPropertyInfo347 is not null) return cachedPropertyInfo347;
            cachedPropertyInfo347 = new ClrPropertyInfo("ToolTipCombineSharesMore", ReadToolTipCombineSharesMoreText, null, typeof(string));
            return cachedPropertyInfo347;
        }
        /// <summary>
        /// Prompt is read and written as a string on the combine-shares view model.
        /// </summary>
        private static object ReadSlip39CombinePrompt(object c) { return ((global::PelneBex.Models.ViewModels.Slip39CombineSharesDialogViewModel)c).Prompt; }
        private static void WriteSlip39CombinePrompt(object c, object d) { ((global::PelneBex.Models.ViewModels.Slip39CombineSharesDialogViewModel)c).Prompt = (string)d; }
        public static IPropertyInfo Slip39CombinePromptProperty()
        {
            if (cachedPropertyInfo348 is not null) return cachedPropertyInfo348;
            cachedPropertyInfo348 = new ClrPropertyInfo("Prompt", ReadSlip39CombinePrompt, WriteSlip39CombinePrompt, typeof(string));
            return cachedPropertyInfo348;
        }
        /// <summary>
        /// Secret is exposed with both a reader and a writer. Any string a binding writes,
        /// including null, is stored directly.
        /// </summary>
        private static object ReadSlip39CombineSecret(object c) { return ((global::PelneBex.Models.ViewModels.Slip39CombineSharesDialogViewModel)c).Secret; }
        private static void WriteSlip39CombineSecret(object c, object d) { ((global::PelneBex.Models.ViewModels.Slip39CombineSharesDialogViewModel)c).Secret = (string)d; }
        public static IPropertyInfo Slip39CombineSecretProperty()
        {
            if (cachedPropertyInfo349 is not null) return cachedPropertyInfo349;
            cachedPropertyInfo349 = new ClrPropertyInfo("Secret", ReadSlip39CombineSecret, WriteSlip39CombineSecret, typeof(string));
            return cachedPropertyInfo349;
        }
        /// <summary>
        /// Reads the static IsInDesignMode flag from ViewModelBase, never touching the target, so
        /// the result is the same for every data context.
        /// </summary>
        private static object ReadIsInDesignMode(object c) { return PelneBex.Models.ViewModelBase.IsInDesignMode; }
        public static IPropertyInfo IsInDesignModeProperty()
        {
            if (cachedPropertyInfo350 is not null) return cachedPropertyInfo350;
            cachedPropertyInfo350 = new ClrPropertyInfo("IsInDesignMode", ReadIsInDesignMode, null, typeof(bool));
            return cachedPropertyInfo350;
        }
        /// <summary>
        /// Shares has no writer, so the collection instance cannot be replaced through a binding.
        /// Its items can still change and notify the view through ObservableCollection.
        /// </summary>
        private static object ReadSlip39CombineShares(object c) { return ((global::PelneBex.Models.ViewModels.Slip39CombineSharesDialogViewModel)c).Shares; }
        public static IPropertyInfo Slip39CombineSharesProperty()
        {
            if (cachedPropertyInfo351 is not null) return cachedPropertyInfo351;
            // The declared element type is ShareViewModel, so bindings inside each item work
            // against that type rather than against the dialog.
            cachedPropertyInfo351 = new ClrPropertyInfo("Shares", ReadSlip39CombineShares, null, typeof(global::System.Collections.ObjectModel.ObservableCollection<global::PelneBex.Models.ViewModels.ShareViewModel>));
            return cachedPropertyInfo351;
        }
        /// <summary>
        /// The target here is a single ShareViewModel item, not the dialog view model. Bound
        /// against the dialog, this reader throws InvalidCastException.
        /// </summary>
        private static object ReadShareViewModelShare(object c) { return ((global::PelneBex.Models.ViewModels.ShareViewModel)c).Share; }
        /// <summary>
        /// A binding can write an item's Share string back, which lets each entry in the Shares
        /// collection be edited on its own.
        /// </summary>
        private static void WriteShareViewModelShare(object c, object d) { ((global::PelneBex.Models.ViewModels.ShareViewModel)c).Share = (string)d; }
        public static IPropertyInfo ShareViewModelShareProperty()
        {
            if (cachedPropertyInfo352 is not null) return cachedPropertyInfo352;
            cachedPropertyInfo352 = new ClrPropertyInfo("Share", ReadShareViewModelShare, WriteShareViewModelShare, typeof(string));
            return cachedPropertyInfo352;
        }
        /// <summary>
        /// MaskingChar is a string, like PasswordChar in the sign-in dialog, and it can be both
        /// read and written.
        /// </summary>
        private static object ReadSlip39CombineMaskingChar(object c) { return ((global::PelneBex.Models.ViewModels.Slip39CombineSharesDialogViewModel)c).MaskingChar; }
        private static void WriteSlip39CombineMaskingChar(object c, object d) { ((global::PelneBex.Models.ViewModels.Slip39CombineSharesDialogViewModel)c).MaskingChar = (string)d; }
        public static IPropertyInfo Slip39CombineMaskingCharProperty()
        {
            if (cachedPropertyInfo353 is not null) return cachedPropertyInfo353;
            cachedPropertyInfo353 = new ClrPropertyInfo("MaskingChar", ReadSlip39CombineMaskingChar, WriteSlip39CombineMaskingChar, typeof(string));
            return cachedPropertyInfo353;
        }
        /// <summary>
        /// ShowingSecret is a writable bool? that sits beside the show/hide command, the same
        /// arrangement as ShowingPassword.
        /// </summary>
        private static object ReadSlip39CombineShowingSecret(object c) { return ((global::PelneBex.Models.ViewModels.Slip39CombineSharesDialogViewModel)c).ShowingSecret; }
        private static void WriteSlip39CombineShowingSecret(object c, object d) { ((global::PelneBex.Models.ViewModels.Slip39CombineSharesDialogViewModel)c).ShowingSecret = (global::System.Nullable<global::System.Boolean>)d; }
        public static IPropertyInfo Slip39CombineShowingSecretProperty()
        {
            if (cachedPropertyInfo354 is not null) return cachedPropertyInfo354;
            cachedPropertyInfo354 = new ClrPropertyInfo("ShowingSecret", ReadSlip39CombineShowingSecret, WriteSlip39CombineShowingSecret, typeof(bool?));
            return cachedPropertyInfo354;
        }
        /// <summary>
        /// The command yields bool?, matching the type declared in the descriptor below.
        /// </summary>
        private static object ReadSlip39CombineShowHideSecretCommand(object c) { return ((global::PelneBex.Models.ViewModels.Slip39CombineSharesDialogViewModel)c).ShowHideSecretCommand; }
        public static IPropertyInfo Slip39CombineShowHideSecretCommandProperty()
        {
            if (cachedPropertyInfo355 is not null) return cachedPropertyInfo355;
            cachedPropertyInfo355 = new ClrPropertyInfo("ShowHideSecretCommand", ReadSlip39CombineShowHideSecretCommand, null, typeof(ReactiveUI.ReactiveCommand<ReactiveUI.Primitives.RxVoid, bool?>));
            return cachedPropertyInfo355;
        }
        /// <summary>
        /// The copy command is read-only from the view and uses RxVoid for both input and output.
        /// </summary>
        private static object ReadSlip39CombineCopySecretCommand(object c) { return ((global::PelneBex.Models.ViewModels.Slip39CombineSharesDialogViewModel)c).CopySecretCommand; }
        public static IPropertyInfo Slip39CombineCopySecretCommandProperty()
        {
            if (cachedPropertyInfo356 is not null) return cachedPropertyInfo356;
            cachedPropertyInfo356 = new ClrPropertyInfo("CopySecretCommand", ReadSlip39CombineCopySecretCommand, null, typeof(ReactiveUI.ReactiveCommand<ReactiveUI.Primitives.RxVoid, ReactiveUI.Primitives.RxVoid>));
            return cachedPropertyInfo356;
        }
        /// <summary>
        /// This Error belongs to the combine-shares view model. It is separate from the sign-in
        /// dialog's Error even though the descriptor name is the same.
        /// </summary>
        private static object ReadSlip39CombineError(object c) { return ((global::PelneBex.Models.ViewModels.Slip39CombineSharesDialogViewModel)c).Error; }
        private static void WriteSlip39CombineError(object c, object d) { ((global::PelneBex.Models.ViewModels.Slip39CombineSharesDialogViewModel)c).Error = (string)d; }
        public static IPropertyInfo Slip39CombineErrorProperty()
        {
            if (cachedPropertyInfo357 is not null) return cachedPropertyInfo357;
            cachedPropertyInfo357 = new ClrPropertyInfo("Error", ReadSlip39CombineError, WriteSlip39CombineError, typeof(string));
            return cachedPropertyInfo357;
        }
        /// <summary>
        /// OkCommand is exposed read-only, with RxVoid for both input and output.
        /// </summary>
        private static object ReadSlip39CombineOkCommand(object c) { return ((global::PelneBex.Models.ViewModels.Slip39CombineSharesDialogViewModel)c).OkCommand; }
        public static IPropertyInfo Slip39CombineOkCommandProperty()
        {
            if (cachedPropertyInfo358 is not null) return cachedPropertyInfo358;
            cachedPropertyInfo358 = new ClrPropertyInfo("OkCommand", ReadSlip39CombineOkCommand, null, typeof(ReactiveUI.ReactiveCommand<ReactiveUI.Primitives.RxVoid, ReactiveUI.Primitives.RxVoid>));
            return cachedPropertyInfo358;
        }
        /// <summary>
        /// IsOk is a read-only bool?, so null, true and false all reach the view as a boxed value
        /// or null.
        /// </summary>
        private static object ReadSlip39CombineIsOk(object c) { return ((global::PelneBex.Models.ViewModels.Slip39CombineSharesDialogViewModel)c).IsOk; }
        public static IPropertyInfo Slip39CombineIsOkProperty()
        {
            if (cachedPropertyInfo359 is not null) return cachedPropertyInfo359;
            cachedPropertyInfo359 = new ClrPropertyInfo("IsOk", ReadSlip39CombineIsOk, null, typeof(bool?));
            return cachedPropertyInfo359;
        }
        /// <summary>
        /// A third CancelCommand reader, this one casting to Slip39CombineSharesDialogViewModel.
        /// Each dialog type needs its own reader.
        /// </summary>
        private static object ReadSlip39CombineCancelCommand(object c) { return ((global::PelneBex.Models.ViewModels.Slip39CombineSharesDialogViewModel)c).CancelCommand; }
        public static IPropertyInfo Slip39CombineCancelCommandProperty()
        {
            if (cachedPropertyInfo360 is not null) return cachedPropertyInfo360;
            cachedPropertyInfo360 = new ClrPropertyInfo("CancelCommand", ReadSlip39CombineCancelCommand, null, typeof(ReactiveUI.ReactiveCommand<ReactiveUI.Primitives.RxVoid, ReactiveUI.Primitives.RxVoid>));
            return cachedPropertyInfo360;
        }
        /// <summary>
        /// Static dialog title for the create-shares dialog; the target is ignored.
        /// </summary>
        private static object ReadDialogTitleCreateSharesText(object c) { return Gardavex.Texts.Texts.DialogTitleCreateShares; }
        public static IPropertyInfo DialogTitleCreateSharesTextProperty()
        {
            if (cachedPropertyInfo361 is not null) return cachedPropertyInfo361;
            cachedPropertyInfo361 = new ClrPropertyInfo("DialogTitleCreateShares", ReadDialogTitleCreateSharesText, null, typeof(string));
            return cachedPropertyInfo361;
        }
        /// <summary>
        /// This reader casts to Slip39CreateSharesDialogViewModel, a different type from the
        /// combine dialog, so the two help descriptors cannot stand in for each other.
        /// </summary>
        private static object ReadSlip39CreateHelpCommand(object c) { return ((global::PelneBex.Models.ViewModels.Slip39CreateSharesDialogViewModel)c).HelpCommand; }
        public static IPropertyInfo Slip39CreateHelpCommandProperty()
        {
            if (cachedPropertyInfo362 is not null) return cachedPropertyInfo362;
            cachedPropertyInfo362 = new ClrPropertyInfo("HelpCommand", ReadSlip39CreateHelpCommand, null, typeof(ReactiveUI.ReactiveCommand<ReactiveUI.Primitives.RxVoid, ReactiveUI.Primitives.RxVoid>));
            return cachedPropertyInfo362;
        }
        /// <summary>
        /// Static tooltip text for the create-shares dialog.
        /// </summary>
        private static object ReadToolTipCreateSharesMoreText(object c) { return Gardavex.Texts.Texts.ToolTipCreateSharesMore; }
        public static IPropertyInfo ToolTipCreateSharesMoreTextProperty()
        {
            if (cachedPropertyInfo363 is not null) return cachedPropertyInfo363;
            cachedPropertyInfo363 = new ClrPropertyInfo("ToolTipCreateSharesMore", ReadToolTipCreateSharesMoreText, null, typeof(string));
            return cachedPropertyInfo363;
        }
        /// <summary>
        /// Returns the static SelectShareSignIn text and ignores the target. Its cast-free body
        /// means it works under any data context.
        /// </summary>
        private static object ReadSelectShareSignInText(object c) { return Gardavex.Texts.Texts.SelectShareSignIn; }
    }
}
