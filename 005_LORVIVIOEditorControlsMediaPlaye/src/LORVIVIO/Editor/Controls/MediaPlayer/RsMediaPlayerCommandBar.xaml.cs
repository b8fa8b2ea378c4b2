using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LORVIVIO.Editor.Controls.MediaPlayer
{
    /// <summary>
    /// Lookless control whose look comes from the default style keyed to this type, so a theme
    /// style for it must exist for anything to render.
    /// </summary>
    public class RsMediaPlayerCommandBar : Control
    {
        #region Dependency Properties
        /// <summary>
        /// Private member - the dependency property that represents the 
        /// Player UI element.
        /// </summary>
        private static readonly DependencyProperty PlayerProperty = CreateDependencyProperty<RsMediaPlayerCommandBar>("Player", typeof(RsMediaPlayer));

        /// <summary>
        /// Private member - the dependency property that represents
        /// visibility of the Load button.
        /// </summary>
        private static readonly DependencyProperty ShowLoadProperty = CreateDependencyProperty<RsMediaPlayerCommandBar>("ShowLoad", typeof(bool), true);

        /// <summary>
        /// Private member - the dependency property that represents
        /// visibility of the Unload button.
        /// </summary>
        private static readonly DependencyProperty ShowUnloadProperty = CreateDependencyProperty<RsMediaPlayerCommandBar>("ShowUnload", typeof(bool), true);
        #endregion

        #region Commands
        /// <summary>
        /// The command parameter has to be a string holding the playback speed.
        /// </summary>
        public static readonly RoutedUICommand SpeedContextMenuCommand = new RoutedUICommand("SetSpeed", "SetSpeed", typeof(RsMediaPlayerCommandBar));
        #endregion

        #region Properties
        /// <summary>
        /// The media player controlled by this command bar.
        /// </summary>
        public RsMediaPlayer Player
        {
            get { return (RsMediaPlayer)GetValue(PlayerProperty); }
            set { SetValue(PlayerProperty, value); }
        }

        /// <summary>
        /// Determines if the media player will have a load button.
        /// </summary>
        public bool ShowLoad
        {
            get { return (bool)GetValue(ShowLoadProperty); }
            set { SetValue(ShowLoadProperty, value); }
        }

        /// <summary>
        /// Determines if the media player will have an unload button.
        /// </summary>
        public bool ShowUnload
        {
            get { return (bool)GetValue(ShowUnloadProperty); }
            set { SetValue(ShowUnloadProperty, value); }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Static constructor
        /// </summary>
        static RsMediaPlayerCommandBar()
        {
            // create default style
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(RsMediaPlayerCommandBar), new FrameworkPropertyMetadata(typeof(RsMediaPlayerCommandBar)));

            // create the container for the commands
            RegisterCommandHelper<RsMediaPlayerCommandBar>(SpeedContextMenuCommand, OnSetSpeed, OnCanSetSpeed);
        }
        #endregion

        protected static void RegisterCommandHelper<T>(RoutedCommand command, ExecutedRoutedEventHandler executedRoutedEventHandler, CanExecuteRoutedEventHandler canExecuteRoutedEventHandler)
        {
            // A class binding applies to every instance of T, so the handlers must be static and
            // find their instance through the event's target.
            CommandManager.RegisterClassCommandBinding(typeof(T), new CommandBinding(command, executedRoutedEventHandler, canExecuteRoutedEventHandler));
        }

        protected static DependencyProperty CreateDependencyProperty<T>(string propertyName, Type propertyType, PropertyChangedCallback propertyChangedCallback)
        {
            // Passing only a callback leaves the default value as the property type's default, for
            // example null or false.
            return DependencyProperty.Register(propertyName, propertyType, typeof(T), new FrameworkPropertyMetadata(propertyChangedCallback));
        }

        protected static DependencyProperty CreateDependencyProperty<T>(string propertyName, Type propertyType)
        {
            return DependencyProperty.Register(propertyName, propertyType, typeof(T));
        }

        protected static DependencyProperty CreateDependencyProperty<T>(string propertyName, Type propertyType, object defaultValue)
        {
            // The default value must match propertyType exactly; a boxed int for a bool property
            // throws when the type is initialised.
            return DependencyProperty.Register(propertyName, propertyType, typeof(T), new FrameworkPropertyMetadata(defaultValue));
        }

        protected static void OnCanSetSpeed(object target, CanExecuteRoutedEventArgs args)
        {
            // Always executable, so menu items bound to this command never grey out, even with no
            // player attached; the guard in OnSetSpeed handles that case.
            args.CanExecute = true;
        }

        protected static void OnSetSpeed(object target, ExecutedRoutedEventArgs args)
        {
            RsMediaPlayerCommandBar mpcb = target as RsMediaPlayerCommandBar;
            float speed = 0.0f;
            // The command does nothing unless the target is a command bar with a player and the
            // parameter is a string that float.TryParse accepts with the invariant culture, so
            // "1.5" reads the same in every locale; a failed parse leaves the player's speed
            // unchanged.
            if (mpcb != null && mpcb.Player != null && args.Parameter is String && float.TryParse(args.Parameter as string, NumberStyles.Float, CultureInfo.InvariantCulture, out speed))
            {
                mpcb.Player.Speed = speed;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }
    }
}
