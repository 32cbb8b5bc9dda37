// Stand-in for RemObjects Hydra: the plug-in attributes, the VisualPlugin base control and the
// cross-platform interface that a Hydra host looks for. No host framework is rebuilt here.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace RemObjects.Hydra
{
	[AttributeUsage(AttributeTargets.Class)]
	public class PluginAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public class VisualPluginAttribute : Attribute { }

	public class VisualPlugin : UserControl
	{
		public List<ToolStrip> Toolbars { get; } = new List<ToolStrip>();
	}
}

namespace RemObjects.Hydra.CrossPlatform
{
	public interface IHYCrossPlatformInterface { }
}
