// Stand-in for Microsoft.WindowsCE.Forms.InputPanel, the handheld's soft keyboard. There is no
// soft keyboard here; the forms only create it.
namespace Microsoft.WindowsCE.Forms
{
	public class InputPanel
	{
	}
}
