/*
 * Holds a reflected Type with two descriptive strings and finds a public method on it by name and
 * argument count. Each successful match is kept in a lazily created cache.
 */
using System;
using System.Reflection;

namespace QuickBooksRequests
{
	internal sealed class TypeBinding
	{
		private IKeyReference methodCache = null;


		public MethodInfo FindMethod(string name, string[] args)
		{
			if (methodCache == null)
				methodCache = new IKeyReference();

			if (TargetType == null)
				return null;

			// The cache key joins the name and argument count, as in "Sum:2". Only successful
			// matches are cached, so a miss rescans on the next call.
			string key = name + ":" + args.Length;
			if (methodCache.ContainsKey(key))
				return (MethodInfo) methodCache.a(key);

			MethodInfo[] methods = TargetType.GetMethods();
			for (int index = 0; index < methods.Length; index++) {
				MethodInfo method = methods[index];
				if (method.Name.Equals(name)) {
					ParameterInfo[] parameters = method.GetParameters();
					// && binds tighter than ||, so a method matches with exactly args.Length
					// parameters, or with one extra leading IDocumentModel parameter. For "Sum"
					// with two args, both Sum(a, b) and Sum(IDocumentModel, a, b) qualify, and
					// whichever GetMethods lists first wins.
					if (parameters.Length == args.Length || parameters.Length == args.Length + 1 &&
						parameters[0].ParameterType == typeof(IDocumentModel)) {
						methodCache.l(key, method);
						return method;
					}
				}
			}
			return null;
		}

		public Type TargetType;
		public string Category;
		public string Identifier;
	}
}
