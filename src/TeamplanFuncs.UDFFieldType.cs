/*
 * Gives fixed integer codes to the user-defined field types, private to TeamplanFuncs.
 */
using System.CodeDom.Compiler;
using APPToProcore;
using System.Windows.Forms;
using Microsoft;
namespace APPToProcore
{
	internal static partial class TeamplanFuncs
	{
		private enum ppUDFFieldType
		{
			ppBool = 0,
			ppInteger = 6,
			ppFloat = 8,
			ppString = 9,
			ppDate = 13,
			ppURL = 24,
			/// <summary>
			/// Codes are explicit and have gaps, so listing order does not match numeric order.
			/// </summary>
			ppDuration = 15
		}
	}
}
