/*
 * Declares an empty public class in the analytics namespace, with no members.
 */
using GoogleAnalyticsV3;
using CaltaTix.Legion.Dom;
using CaltaTix.Legion.Quark;

namespace CaltaTix.Legion.Analytics
{
	public class GoogleAnalyticsPartner
	{
	}
}
