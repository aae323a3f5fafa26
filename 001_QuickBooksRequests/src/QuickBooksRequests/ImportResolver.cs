/*
 * Resolves a type name and arity to a TypeBinding by trying three sources in turn: the imports
 * registered under the name's alias, then every added library by the full name, then the parent
 * entry. Only libraries added through AddImport before a Resolve call take part in it. Each
 * AddImport locates the library through the navigator and records it for full-name searches. It
 * also records an alias-and-prefix entry unless NameMapper.p(prefix) is true.
 */
using System;

#pragma warning disable 0219
#pragma warning disable 0164

namespace QuickBooksRequests
{
	internal sealed class ImportResolver : IDirectoryEntry
	{
		private LineItemList libraries;
		private IPathNavigator navigator;
		private IDirectoryEntry parent;
		private LineItemList imports;

		public ImportResolver(IDirectoryEntry parentEntry, IPathNavigator pathNavigator)
		{
			imports = new LineItemList();
			libraries = new LineItemList();
			parent = parentEntry;
			navigator = pathNavigator;
		}

		public void AddImport(string library, string prefix, string alias)
		{
			// A null result means the library cannot be located, and the import fails with a
			// FileReadException before anything is recorded.
			IPathNavigator found = navigator.Pf(library);
			if (found == null)
				throw new FileReadException("mirorel:import",
					"Could not find the library '" + library + "'.");
			libraries.Add(found);
			// A null alias is stored as the empty string, so names without a dot reach these
			// imports, because Resolve searches them under alias "".
			if (alias == null)
				alias = "";
			if (!(NameMapper.p(prefix)))
				imports.Add(new ImportEntry(alias, prefix, found));
		}


		private TypeBinding FindInLibraries(string name, int arity)
		{
			for (int index = 0; index < libraries.U(); index++) {
				IPathNavigator library = (IPathNavigator) libraries.t(index);
				// Libraries are tried in the order they were added, and the first non-null binding
				// wins.
				TypeBinding binding = library.Ps(name, arity);
				if (binding != null)
					return binding;
			}
			return null;
		}


		public TypeBinding Resolve(string name, int arity)
		{
			TypeBinding binding = null;

			string alias = "";
			string localName = name;
			int dot = name.IndexOf('.');
			// Only a dot after the first character splits the name, and the text on either side of
			// it becomes alias and localName, as for "q.Invoice". A name with no dot, or with a
			// leading dot, keeps alias empty and the whole name as localName.
			if (dot > 0) {
				alias = TextHelper.K(name, 0, dot);
				localName = TextHelper.t(name, dot + 1);
			}

			if (alias != null) {
				binding = this.FindInImports(alias, localName, arity);
			}

			if (binding == null) {
				binding = FindInLibraries(name, arity);
			}

			if (binding == null)
				binding = parent.Resolve(name, arity);

			return binding;
		}


		private TypeBinding FindInImports(string alias, string name, int arity)
		{
			// Walking from the end lets a later import shadow an earlier one that has the same
			// alias.
			for (int index = imports.U() - 1; index >= 0; index--) {
				ImportEntry entry = (ImportEntry) imports.t(index);
				if (entry.Alias.Equals(alias)) {
					string qualifiedName = entry.Prefix + "." + name;
					TypeBinding binding = entry.Library.Ps(qualifiedName, arity);
					if (binding != null)
						return binding;
				}
			}
			return null;
		}


		internal sealed class ImportEntry
		{
			public ImportEntry(string alias, string prefix, IPathNavigator library)
			{
				Alias = alias;
				Prefix = prefix;
				Library = library;
			}

			public IPathNavigator Library;

			public string Prefix;

			public string Alias;
		}
	}
}
