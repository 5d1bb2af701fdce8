/*
 * Contract for a file browser that navigates to a path, exposes its current folder and selected
 * items, raises change events, and is started and stopped.
 */
using System;
using GongSolutions.Shell;

namespace Mars.quariVia.PhotoProcessor.Gui.Browser
{
	public interface IFileBrowser
  {
  	void Navigate(string path);
  	
  	string Path { get; }
  	
  	event EventHandler PathChanged;
  	
	  ShellItem CurrentFolder { get; set; }
	  
	  ShellItem[] SelectedItems { get; }
	  
	  event EventHandler SelectionChanged;
	  
	  void Start();
	  
	  void Stop();

      void ItemDeleting(string path);
  }
}
