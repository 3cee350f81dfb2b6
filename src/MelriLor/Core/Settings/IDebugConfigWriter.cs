using System;

namespace MelriLor.Core.Settings
{
	/// <summary>
	/// Writer interface for saving local debug configuration.
	/// </summary>
	public interface IDebugConfigWriter : IDisposable
	{
		/**
		* Save the debug settings of a particular screen.
		* 
		* @param screen
		* 				the screen to save the configuration of
		*/
		void Save(DebugConfig.Screen screen);

		/**
		* Save the debug settings of a particular group.
		* 
		* @param group
		* 				the group to save the configuration of
		*/
		void Save(DebugConfig.Group group);

		/**
		* Save a particular debug value.
		* 
		* @param value
		* 				the debug value to save
		*/
		void Save(DebugConfig.Value value);
	}
}
