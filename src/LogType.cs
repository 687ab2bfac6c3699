/*
 * Log entry severities, numbered from Info (0) up to Error (3).
 */
using System.Windows.Forms;

namespace AutoUpdater
{
	public enum LogType
	{ 
		Info = 0, 
		Success = 1, 
		Warning = 2,
		Error = 3
	}
}
