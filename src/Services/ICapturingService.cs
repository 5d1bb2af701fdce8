/*
 * Service contract for starting a capture batch and observing when it ends.
 */
using System;
using Mars.quariVia.Core;

namespace Mars.quariVia.PhotoProcessor.Gui.Services
{
	public interface ICapturingService: IService
	{
		 void Capture(string[] files, IFileTarget target);

		 IObservable<bool> Completed { get; }
	}
}
