/*
 * Contract for the progress display that the capture service drives: show, hide, text, progress
 * value and maximum, and a Cancel event.
 */
using System;
using Mars.Common.Tools;
using Mars.quariVia.Core;

namespace Mars.quariVia.PhotoProcessor.Gui.Services
{
	public interface IProgressFormService : IService
	{
		event EventHandler Canceled;

		void Show();

		void Hide();

		void SetText(string text);

		void SetProgress(int value);

		void SetProgressLimit(int value);
	}
}
