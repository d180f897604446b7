// Stand-in for Microsoft.WindowsCE.Forms.Message, a window message of the handheld. The program
// only names the type, in Util.IMessageFilter.
namespace Microsoft.WindowsCE.Forms
{
	public struct Message
	{
	}
}
