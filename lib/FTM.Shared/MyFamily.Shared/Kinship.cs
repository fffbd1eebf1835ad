using System;
using System.Collections.Generic;
using System.Linq;
using MyFamily.Shared.Interfaces;

namespace MyFamily.Shared
{
	/// <summary>
	/// Kinship roles are written as letters, one a step from a person to a relative:
	/// F father, M mother, P parent; H husband, W wife, E spouse; S son, D daughter, C child; I the person.
	/// "FM" is the father's mother.
	/// </summary>
	public static class KinshipRole
	{
		private const string Parents = "FMP";
		private const string Spouses = "HWE";
		private const string Children = "SDC";

		/// <summary>The letter of a step to a parent, spouse or child of the given sex.</summary>
		public static string Genderize(string role, Sex sex)
		{
			string group = Group(role);
			if (group == null || role.Length != 1)
				return role;
			return sex == Sex.Male ? group.Substring(0, 1) : sex == Sex.Female ? group.Substring(1, 1) : group.Substring(2, 1);
		}

		/// <summary>The sex a one-step role names (F, H, S male; M, W, D female); Unknown otherwise.</summary>
		public static Sex GetSex(string role)
		{
			if (string.IsNullOrEmpty(role))
				return Sex.Unknown;
			string group = Group(role.Substring(role.Length - 1));
			if (group == null)
				return Sex.Unknown;
			int i = group.IndexOf(role[role.Length - 1]);
			return i == 0 ? Sex.Male : i == 1 ? Sex.Female : Sex.Unknown;
		}

		/// <summary>True when the two roles name the same steps, whatever the sex ("M" matches "P", "S" matches "C").</summary>
		public static bool Match(string role, string other)
			=> role != null && other != null && Neutral(role) == Neutral(other);

		/// <summary>The role with every step written without a sex (P, E, C).</summary>
		public static string Neutral(string role)
			=> new string(role.Select(c => Group(c.ToString()) is string g ? g[2] : c).ToArray());

		private static string Group(string role)
		{
			if (string.IsNullOrEmpty(role))
				return null;
			char c = role[0];
			return Parents.IndexOf(c) >= 0 ? Parents : Spouses.IndexOf(c) >= 0 ? Spouses : Children.IndexOf(c) >= 0 ? Children : null;
		}

		/// <summary>The word of one step.</summary>
		internal static string Word(char c)
		{
			switch (c)
			{
				case 'F': return "father";
				case 'M': return "mother";
				case 'P': return "parent";
				case 'H': return "husband";
				case 'W': return "wife";
				case 'E': return "spouse";
				case 'S': return "son";
				case 'D': return "daughter";
				case 'C': return "child";
				case 'I': return "self";
				default: return c.ToString();
			}
		}

		/// <summary>"FM" as "father's mother".</summary>
		public static string ToKinship(this string role)
			=> string.IsNullOrEmpty(role) ? "" : string.Join("'s ", role.Select(Word));
	}

	/// <summary>How a person is related to another: the steps from the one to the other.</summary>
	public class Kinship : IKinship
	{
		public Kinship(PersonID personId, string role)
		{
			PersonID = personId;
			Role = role;
		}

		/// <summary>The relative the role leads to.</summary>
		public PersonID PersonID { get; }
		public string Role { get; }

		public override string ToString() => Role.ToKinship();
	}

	/// <summary>Formats a kinship role (a string or an IKinship) as words.</summary>
	public class KinshipFormatInfo : IFormatProvider, ICustomFormatter
	{
		public static readonly KinshipFormatInfo Default = new KinshipFormatInfo();

		public object GetFormat(Type formatType) => formatType == typeof(ICustomFormatter) ? this : null;

		public string Format(string format, object arg, IFormatProvider formatProvider)
			=> arg is IKinship k ? k.Role.ToKinship() : (arg as string).ToKinship();
	}
}
