/*
 * Forwards script calls by name to whichever object ScriptProvider holds at that moment. A COM
 * dispatch caller asks this object, through IReflect, for members and then invokes them, and every
 * lookup and invocation is answered with the provider's runtime type. Swapping the provider
 * therefore changes what the script sees without rebuilding the host object. With no provider set,
 * lookups find only object's members and invocations return null.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;

namespace FTM.Shared.JavaScriptObjects
{
	/// <summary>
	/// The object a browser hands to its pages' script (window.FTM): the calls and properties the
	/// script asks for by name go to ScriptProvider, which can be set or changed at any time.
	/// </summary>
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.AutoDispatch)]
	public class JavaScriptBrowserObject : IReflect
	{
		public object ScriptProvider { get; set; }

		/// <summary>
		/// Falls back to typeof(object) so that lookups still answer, with object's own public
		/// members, while no provider is set.
		/// </summary>
		private Type ProviderType => ScriptProvider?.GetType() ?? typeof(object);

		public Type UnderlyingSystemType => ProviderType;

		public object InvokeMember(string name, BindingFlags invokeAttr, Binder binder, object target, object[] args, ParameterModifier[] modifiers, CultureInfo culture, string[] namedParameters)
		{
			if (ScriptProvider == null)
				return null;
			// The provider instance, not this wrapper, is passed as the target, so the member runs
			// on the provider; a missing name or a failing member throws to the caller.
			return ProviderType.InvokeMember(name, invokeAttr, binder, ScriptProvider, args, modifiers, culture, namedParameters);
		}

		public MethodInfo GetMethod(string name, BindingFlags bindingAttr) => ProviderType.GetMethod(name, bindingAttr);
		public MethodInfo GetMethod(string name, BindingFlags bindingAttr, Binder binder, Type[] types, ParameterModifier[] modifiers) => ProviderType.GetMethod(name, bindingAttr, binder, types, modifiers);
		public MethodInfo[] GetMethods(BindingFlags bindingAttr) => ProviderType.GetMethods(bindingAttr);
		public FieldInfo GetField(string name, BindingFlags bindingAttr) => ProviderType.GetField(name, bindingAttr);
		public FieldInfo[] GetFields(BindingFlags bindingAttr) => ProviderType.GetFields(bindingAttr);
		public PropertyInfo GetProperty(string name, BindingFlags bindingAttr) => ProviderType.GetProperty(name, bindingAttr);
		public PropertyInfo GetProperty(string name, BindingFlags bindingAttr, Binder binder, Type returnType, Type[] types, ParameterModifier[] modifiers) => ProviderType.GetProperty(name, bindingAttr, binder, returnType, types, modifiers);
		public PropertyInfo[] GetProperties(BindingFlags bindingAttr) => ProviderType.GetProperties(bindingAttr);
		public MemberInfo[] GetMember(string name, BindingFlags bindingAttr) => ProviderType.GetMember(name, bindingAttr);
		public MemberInfo[] GetMembers(BindingFlags bindingAttr) => ProviderType.GetMembers(bindingAttr);
	}
}
