/*
 * Supplies the UI and capture command handler interfaces with commands that do nothing. Every
 * enabled flag keeps its default of false, and both observables stay null, because no code here
 * assigns them.
 */
using System;
using System.Reactive;
using Mars.quariVia.Core;
using Mars.quariVia.Core.UI;

namespace Mars.quariVia.PhotoProcessor.Gui
{
	public class UICommandsHandler : IService, IUICommandsHandler, ICaptureCommandsHandler
	{
		public IObservable<bool> IsCapturing { get; private set; }

		public IObservable<Unit> CaptureCompleted { get; private set; }

		public void CaptureToFile()
		{}

        public bool IsCaptureToFileEnabled{ get; private set;}

		public void CaptureToTwain()
		{}

        public bool IsCaptureToTwainEnabled { get; private set; }

		public void CaptureToClipboard()
		{}

		public void ToggleCameraSettings()
		{}

		public void UpdateAeAf()
		{}

		public bool IsUpdateAeAfEnabled { get; private set; }
	}
}
