/*
 * Tests the SkinVSRegister executable end to end by running it under Mono and checking its
 * captured standard output. Each test calls Run, which copies the exe and every built DLL into a
 * new temp folder, optionally adds an empty IrisMenu.dll, runs the process and deletes the folder
 * afterwards. The tests cover three cases: registering without that DLL, registering with it (with
 * or without /x), and unregistering with /u.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Sunisoft.IrisSkin
{
	public class SkinVSRegisterTests
	{
		// Runs the built exe under Mono from a fresh folder, as a user does, and returns its output.
		private static string Run(string args, bool withControlDll)
		{
			string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(dir);
			string built = AppDomain.CurrentDomain.BaseDirectory;
			File.Copy(Path.Combine(built, "SkinVSRegister.exe"), Path.Combine(dir, "SkinVSRegister.exe"));
			foreach (string dll in Directory.GetFiles(built, "*.dll"))
			{
				File.Copy(dll, Path.Combine(dir, Path.GetFileName(dll)));
			}
			if (withControlDll)
			{
				// An empty file is enough to get past the "File not found" check, so the tests
				// expect the toolbox step to report an error instead.
				File.WriteAllBytes(Path.Combine(dir, "IrisMenu.dll"), new byte[0]);
			}
			// Trim drops the trailing space when args is empty.
			ProcessStartInfo info = new ProcessStartInfo("mono", ("SkinVSRegister.exe " + args).Trim());
			info.WorkingDirectory = dir;
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			info.EnvironmentVariables["MONO_IOMAP"] = "all";
			using (Process process = Process.Start(info))
			{
				// Output is read to the end before WaitForExit, so the child cannot stall on a
				// full output pipe.
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				Directory.Delete(dir, true);
				return output;
			}
		}

		[Fact]
		public void RegisterWithoutControlDllStopsAtFileNotFound()
		{
			string output = Run("", false);
			Assert.Contains("File not found: ", output);
			Assert.Contains("IrisMenu.dll", output);
			Assert.DoesNotContain("Register finished", output);
		}

		[Theory]
		[InlineData("")]
		[InlineData("/x")]
		public void RegisterWithControlDllReportsErrorAndFinishes(string args)
		{
			string output = Run(args, true);
			Assert.DoesNotContain("File not found", output);
			Assert.Contains("Error when add component to toolbox window", output);
			Assert.Contains("Register finished.", output);
		}

		[Fact]
		public void UnregisterReportsErrorBetweenStartAndFinish()
		{
			// Trimming removes the final newline, so the last element after Split is the closing
			// message rather than an empty string.
			string output = Run("/u", false).Trim();
			string[] lines = output.Split('\n');
			Assert.StartsWith("Unregistering", lines[0]);
			Assert.Contains("Error when remove component from toolbox window", output);
			// This second Trim strips any carriage return that Split on '\n' leaves behind.
			Assert.Equal("Unregistering finished", lines[lines.Length - 1].Trim());
		}
	}
}
