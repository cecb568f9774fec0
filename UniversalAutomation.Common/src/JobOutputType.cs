/*
 * Categories of job output: information, verbose, debug, warning, error and progress.
 */
using System;
namespace UniversalAutomation
{
	public enum JobOutputType
	{
		Information,
		Verbose,
		Debug,
		Warning,
		Error,
		Progress
	}
}
