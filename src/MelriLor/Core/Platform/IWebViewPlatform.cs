using System;
using UnityEngine;

namespace MelriLor.Core.Platform
{
	/// <summary>
    /// Interface for native web view platform
	/// </summary>
	interface IWebViewPlatform : IDisposable
	{
		/// <summary>
		/// Show the web view
		/// </summary>
		void Show();
		/// <summary>
		/// Hide the web view
		/// </summary>
		void Hide();
		/// <summary>
		/// Loads a specified URL
		/// </summary>
		/// <param name="url">Url.</param>
		void Load(Uri url);
		/// <summary>
		/// Should the web view scrolling be enabled.
		/// </summary>
		/// <param name="enabled">True to enable, False to disable.</param>
		void ScrollEnabled(bool enabled);
	}
}
