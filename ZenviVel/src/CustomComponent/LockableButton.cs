/*
 * A Button that adds one boolean dependency property, IsLock, defaulting to false, for styles or
 * bindings to read; the class has no behavior of its own.
 */
using System;

using System.Windows;
using System.Windows.Controls;

namespace ZenviVel.CustomComponent
{
	public class LockableButton : Button
	{
		private static readonly DependencyProperty IsLockProperty = DependencyProperty.Register
			("IsLock",
			typeof(Boolean),
			typeof(LockableButton),
			new PropertyMetadata(false));

		public bool IsLock
		{
			set { SetValue(IsLockProperty, value); }
			get { return (Boolean)GetValue(IsLockProperty); }
		}

		public LockableButton() : base()
		{
		}
	}
}
