using System.Text.RegularExpressions;

namespace QuataRo.Shared.Components
{
	public static class Validators
	{
		/// <summary>
		/// True for a single address of the form name@domain.tld.
		/// </summary>
		public static bool IsEmail(string text)
		{
			return Regex.IsMatch(text ?? "", @"^[^@\s]+@[^@\s]+\.[^@\s.]+$");
		}
	}
}
