namespace LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Images
{
	using System;
	using System.Globalization;
	using System.Windows.Media.Imaging;

	/// <summary>
	/// Provides access to the framework images.
	/// </summary>
	public static class RemoteViewerImages
	{
		#region Fields
		/// <summary>
		/// The cached play icon.
		/// </summary>
		private static BitmapSource _playIcon;

		/// <summary>
		/// The cached pause icon.
		/// </summary>
		private static BitmapSource _pauseIcon;

		/// <summary>
		/// The cached forward icon.
		/// </summary>
		private static BitmapSource _forwardIcon;

		/// <summary>
		/// The cached volume icon.
		/// </summary>
		private static BitmapSource _volumeIcon;

		/// <summary>
		/// The cached mute icon.
		/// </summary>
		private static BitmapSource _muteIcon;
		#endregion Fields

		#region Properties

		/// <summary>
		/// Gets the play icon.
		/// </summary>
		public static BitmapSource PlayIcon
		{
			// Double-checked lock so the image loads once even with concurrent callers; the same
			// pattern repeats for every icon below.
			get
			{
				if (_playIcon == null)
				{
					lock (_syncRoot)
					{
						if (_playIcon == null)
						{
							// A null result leaves the field null, so loading is retried on the
							// next access.
							_playIcon = EnsureLoaded("play_40x.png");
						}
					}
				}
				return _playIcon;
			}
		}

		/// <summary>
		/// Gets the pause icon.
		/// </summary>
		public static BitmapSource PauseIcon
		{
			get
			{
				if (_pauseIcon == null)
				{
					lock (_syncRoot)
					{
						if (_pauseIcon == null)
						{
							_pauseIcon = EnsureLoaded("pause_40x.png");
						}
					}
				}
				return _pauseIcon;
			}
		}

		/// <summary>
		/// Gets the forward icon.
		/// </summary>
		public static BitmapSource ForwardIcon
		{
			get
			{
				if (_forwardIcon == null)
				{
					lock (_syncRoot)
					{
						if (_forwardIcon == null)
						{
							_forwardIcon = EnsureLoaded("forward_40x.png");
						}
					}
				}
				return _forwardIcon;
			}
		}

		/// <summary>
		/// Gets the volume icon.
		/// </summary>
		public static BitmapSource VolumeIcon
		{
			get
			{
				if (_volumeIcon == null)
				{
					lock (_syncRoot)
					{
						if (_volumeIcon == null)
						{
							_volumeIcon = EnsureLoaded("volume_40x.png");
						}
					}
				}
				return _volumeIcon;
			}
		}

		/// <summary>
		/// Gets the mute icon.
		/// </summary>
		public static BitmapSource MuteIcon
		{
			get
			{
				if (_muteIcon == null)
				{
					lock (_syncRoot)
					{
						if (_muteIcon == null)
						{
							_muteIcon = EnsureLoaded("mute_40x.png");
						}
					}
				}
				return _muteIcon;
			}
		}

		/// <summary>
		/// Static initializers run in textual order, but this field is only read from getters,
		/// after type initialization has finished.
		/// </summary>
		private static object _syncRoot = new object();
		#endregion Properties

		#region Methods
		/// <summary>
		/// Ensures that the specified bitmap resource has been loaded into
		/// memory.
		/// </summary>
		/// <param name="resourceName">
		/// The relative path of the resource to evaluate.
		/// </param>
		/// <returns>
		/// The loaded bitmap source.
		/// </returns>
		private static BitmapSource EnsureLoaded(string resourceName)
		{
			// The pack scheme is registered only once WPF application types have loaded; before
			// that no image can be built and null is returned.
			if (!UriParser.IsKnownScheme("pack"))
			{
				return null;
			}

			string assemblyName = typeof(RemoteViewerImages).Assembly.GetName().Name;
			string uriString = String.Format(
				CultureInfo.InvariantCulture,
				"pack://application:,,,/{0};component/Images/{1}",
				assemblyName,
				resourceName);
			return new BitmapImage(new Uri(uriString, UriKind.RelativeOrAbsolute));
		}
		#endregion Methods
	} // RemoteViewerImages
}
