/*
 * Console tool that adds the IrisMenu.dll found beside the executable to a "Sunisoft" tab of the
 * Visual Studio Toolbox, or cleans that tab when given /u. Main picks the path from the first
 * argument. Each path starts Visual Studio through its COM ProgID, finds the Toolbox window,
 * locates the tab, deletes items named WheelMenu or MatrixMenu, and quits that Visual Studio
 * instance. Exceptions are caught and printed to the console.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace Sunisoft.IrisSkin
{
	class SkinVSRegister
	{

		/// <summary>
		/// Runs Main in a single-threaded apartment, the threading model the COM automation objects
		/// used below expect.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			// The comparison is exact and case-sensitive, so no arguments, "/U" or "-u" all lead
			// to registration.
			if(args == null || args.Length<1 || args[0] != "/u")
			{
				try
				{
					RegistComponent();
				}
				catch(Exception ex)
				{
					Console.WriteLine("Failed...{0}",ex.Message);
				}
			}
			else
			{
				try
				{
					UnRegistComponent();
				}
				catch(Exception ex)
				{
					Console.WriteLine("Failed...{0}",ex.Message);
				}
			}
		}

		private static void RegistComponent()
		{
			string strPath;
			// Each ProgID is tried in turn; one that is not registered on the machine is skipped.
			string[] strDTENames = new String[]{"VisualStudio.DTE.8.0"};
			
            foreach (string strDTEName in strDTENames)
			{
				EnvDTE.DTE dte = null;
				try
				{
                    strPath = Application.StartupPath + "\\IrisMenu.dll";
					// A missing DLL returns from the whole method, so later ProgIDs are not tried
					// and the finish message is not printed.
					if (!File.Exists(strPath))
					{
						Console.WriteLine("File not found: {0}", strPath);
						return;
					}

					Type type = Type.GetTypeFromProgID(strDTEName);
					if (null == type)
					{
						continue;
					}

					// The "as" cast gives null when the object is not a DTE, and that ProgID then
					// does nothing.
					dte = Activator.CreateInstance(type) as EnvDTE.DTE;

					if (null != dte)
					{
						Console.WriteLine("Registering file {0}", strPath);
						Console.WriteLine("Visual Studio Version: {0}", dte.Version);
                        EnvDTE.Window wnd = dte.Windows.Item(EnvDTE.Constants.vsWindowKindToolbox);
 
						EnvDTE.ToolBox box = (EnvDTE.ToolBox) wnd.Object;
						EnvDTE.ToolBoxTabs tabs = box.ToolBoxTabs;
						EnvDTE.ToolBoxTab tabTarget = null;
						// If several tabs share the name, the last one found is used.
						foreach (EnvDTE.ToolBoxTab tab in tabs)
						{
							if (tab.Name == "Sunisoft")
							{
								tabTarget = tab;
							}
						}
						if (null == tabTarget)
						{
							tabTarget = tabs.Add("Sunisoft");
							tabTarget.Activate();
						}
						else
						{
							tabTarget.Activate();

							// Toolbox items are indexed from 1, and counting down lets deletions
							// leave the indexes still to visit unchanged: with 3 items, deleting
							// item 3 keeps items 1 and 2 where they were.
							for (int i = tabTarget.ToolBoxItems.Count; i > 0; i--)
							{
								EnvDTE.ToolBoxItem item = tabTarget.ToolBoxItems.Item(i);
								string sItemName = item.Name;
								if (sItemName == "WheelMenu" || sItemName == "MatrixMenu")
								{
									item.Delete();
								}
							}
						}

						if(dte.Version == "8.0")
						{
							dte.ExecuteCommand("Tools.InstallCommunityControls", String.Empty);
						}
						else
						{
							dte.ExecuteCommand("View.PropertiesWindow", String.Empty);
						}
                        tabTarget.ToolBoxItems.Add("IrisMenu", strPath, EnvDTE.vsToolBoxItemFormat.vsToolBoxItemFormatDotNETComponent);

						// Closes the Visual Studio instance started above.
						dte.Application.Quit();
					}
				}
				catch (Exception ex)
				{
					Console.WriteLine("Error when add component to toolbox window\r\nError message: {0}", ex.Message);
					// dte is still null if the failure came before or during instance creation, so
					// there is nothing to quit.
					if (null != dte)
					{
						dte.Application.Quit();
					}
				}
			}
            Console.WriteLine("Register finished. using /u parameter to unregister it. ");
		}

		private static void UnRegistComponent()
		{
			string[] strDTENames = new String[]{"VisualStudio.DTE.8.0"};
			Console.WriteLine("Unregistering SUISkin for .NET component...");
            foreach (string strDTEName in strDTENames)
			{
				EnvDTE.DTE dte = null;
				try
				{
					Type type = Type.GetTypeFromProgID(strDTEName);
					if (null == type)
					{
						continue;
					}

					dte = Activator.CreateInstance(type) as EnvDTE.DTE;

					if (null != dte)
					{
						Console.WriteLine("Visual Studio Version: {0}", dte.Version);

						EnvDTE.Window wnd = dte.Windows.Item(EnvDTE.Constants.vsWindowKindToolbox);

						EnvDTE.ToolBox box = (EnvDTE.ToolBox) wnd.Object;
						EnvDTE.ToolBoxTabs tabs = box.ToolBoxTabs;
						EnvDTE.ToolBoxTab tabTarget = null;
						foreach (EnvDTE.ToolBoxTab tab in tabs)
						{
							if (tab.Name == "Sunisoft")
							{
								tabTarget = tab;
							}
						}
						if (null != tabTarget)
						{
							tabTarget.Activate();

							dte.ExecuteCommand("View.PropertiesWindow", String.Empty);

							for (int i = tabTarget.ToolBoxItems.Count; i > 0; i--)
							{
								EnvDTE.ToolBoxItem item = tabTarget.ToolBoxItems.Item(i);
								string sItemName = item.Name;
								if (sItemName == "WheelMenu" || sItemName == "MatrixMenu")
								{
									item.Delete();
								}
							}

							// The tab is removed once one item or none remains: a tab with
							// WheelMenu plus one other item drops to 1 and is deleted.
							if (tabTarget.ToolBoxItems.Count <= 1)
							{
								tabTarget.Delete();
							}
						}
						dte.Application.Quit();
					}
				}
				catch (Exception ex)
				{
					Console.WriteLine("Error when remove component from toolbox window\r\nError message: {0}", ex.Message);
					if (null != dte)
					{
						dte.Application.Quit();
					}
				}
			}
			Console.WriteLine("Unregistering finished");
		}
	}
}
