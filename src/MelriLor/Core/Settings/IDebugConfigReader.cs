using System;

namespace MelriLor.Core.Settings
{
	/// <summary>
	/// Reader interface for loading local debug configuration.
	/// </summary>
	public interface IDebugConfigReader : IDisposable
	{
		/**
		* Load a debug configuration value.
		* 
		* @param value
		* 				the value defining what to load
		* @return
		* 				the loaded property (can be string, float or bool)
		*/
		object Load(DebugConfig.Value value);
	}
}
