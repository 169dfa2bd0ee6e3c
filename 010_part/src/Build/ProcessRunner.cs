/*
 * Runs an external program with no window and redirected output streams, reads standard output and
 * standard error on two separate threads while waiting for it to exit, and can throw when the exit
 * code is nonzero. Run must be called before Output returns text, and Output prefers the error
 * text whenever it is non-empty.
 */
using System;
using System.Diagnostics;

using System.Threading;

namespace Build
{
	public class ProcessRunner
	{
		public class ProcessFailedException : Exception
		{
			public ProcessFailedException(string Msg) : base(Msg) {}
		}
    
		private string _ProcessPath;
		private string _ProcessArgs;
		
		private string _StdOutput;
		private string _StdError;

		private bool _WithException;
		
		Process ExtProcess = new Process();

		public ProcessRunner(string ProcessPath, string ProcessArgs, bool WithException)
		{
			_ProcessPath = ProcessPath;
			_ProcessArgs = ProcessArgs;
			_WithException = WithException;
		}

		public string Output
		{
			get
			{
				// Any non-empty error text wins, so a process that writes warnings to standard
				// error but still succeeds reports only that error text here.
				if (_StdError != "")
					return _StdError;
				else
					return _StdOutput;
			}
		}

		private void RetrieveErrorOut()
		{
			_StdError = ExtProcess.StandardError.ReadToEnd();
		}

		private void RetrieveStdOut()
		{
			_StdOutput = ExtProcess.StandardOutput.ReadToEnd();
		}

		public void Run()
		{
			
			ExtProcess.StartInfo.FileName = _ProcessPath;
			ExtProcess.StartInfo.Arguments = _ProcessArgs;
			ExtProcess.StartInfo.RedirectStandardOutput = true;
			ExtProcess.StartInfo.RedirectStandardError = true;
			ExtProcess.StartInfo.UseShellExecute = false;
			ExtProcess.StartInfo.CreateNoWindow = true;
			ExtProcess.Start();

			// Each stream is drained on its own thread, so a full pipe buffer on one stream cannot
			// stall the child while the other stream is being read.
			Thread thStdOut = new Thread(new ThreadStart(RetrieveStdOut));
			thStdOut.Start();

			Thread thErrOut = new Thread(new ThreadStart(RetrieveErrorOut));
			thErrOut.Start();

			
			ExtProcess.WaitForExit();

			// WaitForExit does not ensure that the reader threads have stored their text. Spinning
			// until both threads finish means Output is complete before it is returned or put into
			// the exception.
			while (thStdOut.IsAlive || thErrOut.IsAlive)
			{
				System.Threading.Thread.Sleep(0);
			}

			if (_WithException && ExtProcess.ExitCode != 0)
				throw new ProcessFailedException(Output);
		}
	}
}
