/*
 * One method takes a Windows CE Message by ref and returns a bool.
 */
using Microsoft.WindowsCE.Forms;

namespace Pocket_Logbook.Util
{
	public interface IMessageFilter
	{
		bool PreFilterMessage(ref Message m);
	}
}
