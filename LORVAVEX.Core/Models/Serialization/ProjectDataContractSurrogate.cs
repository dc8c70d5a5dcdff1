/*
 * Converts project objects to and from forms that DataContractSerializer can handle: interface
 * collections become concrete List or Dictionary types, and any ITrait is written as an IDWrapper
 * holding only its ID. GetDataContractType chooses the written type, and GetObjectToSerialize
 * builds the matching object. GetDeserializedObject reverses both, converting element by element
 * through generic helpers invoked by reflection. On reading, each trait ID is resolved through
 * TraitRegistry and may first be redirected by RegisteredTraitChanges, depending on
 * ProjectFileVersion, so the caller sets these before deserializing.
 */
using System;
using System.Data;
using System.Linq;
using System.Threading;
using System.Xml.Schema;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Runtime.Serialization;

using LORVAVEX.Core.Utils;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.Traits;

namespace LORVAVEX.Core.Models.Serialization {
	using TraitChange=ProjectDataContractSerializer.TraitChange;

	public class ProjectDataContractSurrogate : IDataContractSurrogate {
		private CancellationToken _cancellationToken;
		public ProjectDataContractSurrogate(ITraitRegistry reg = null) {
			TraitRegistry = reg;
		}

		public ITraitRegistry TraitRegistry { get; set; }
		public Version ProjectFileVersion { get; set; }
		/// <summary>
		/// Keyed by the trait ID stored in the file. An entry redirects that ID to NewTraitID when
		/// the file predates the entry's Version.
		/// </summary>
		public Dictionary<string, TraitChange> RegisteredTraitChanges { get; set; }

		public bool IsCancellationTokenSet { get; set; }
		/// <summary>
		/// Setting the token also raises IsCancellationTokenSet. Until then, the serialize-side
		/// methods skip the cancellation check.
		/// </summary>
		public CancellationToken CancellationToken {
			get { return _cancellationToken; }
			set {
				_cancellationToken = value;
				IsCancellationTokenSet = true;
			}
		}


		#region IDataContractSurrogate Members
		/// <summary>
		/// Maps a type recursively: IList&lt;T&gt; becomes List&lt;T'&gt;, IDictionary&lt;K,V&gt;
		/// becomes Dictionary&lt;K',V'&gt; with each argument mapped again, any ITrait becomes
		/// IDWrapper, and IObservableCollection&lt;T&gt; becomes List&lt;T'&gt;. Branch order
		/// matters, so a type that also implements IList&lt;T&gt; takes the first branch. Example:
		/// IList&lt;IDictionary&lt;string, ITrait&gt;&gt; becomes List&lt;Dictionary&lt;string,
		/// IDWrapper&gt;&gt;.
		/// </summary>
		public Type GetDataContractType(Type type) {
			if(IsCancellationTokenSet) CancellationToken.ThrowIfCancellationRequested();
			Type[] typeArgs;
			if(IsGenericType(type, typeof(IList<>), out typeArgs)) {
				return typeof(List<>).MakeGenericType(MapArgs(typeArgs));
			} else if(IsGenericType(type, typeof(IDictionary<,>), out typeArgs)) {
				return typeof(Dictionary<,>).MakeGenericType(MapArgs(typeArgs));
			} else if(IsTraitType(type)) {
				return typeof(IDWrapper);
			} else if(IsGenericType(type, typeof(IObservableCollection<>), out typeArgs)) {
				return typeof(List<>).MakeGenericType(MapArgs(typeArgs));
			}
			return type;
		}

		public object GetObjectToSerialize(object obj, Type targetType) {
			if(IsCancellationTokenSet) CancellationToken.ThrowIfCancellationRequested();
			if(obj == null) return null;
			var type = obj.GetType();

			Type[] typeArgs;
			if(IsGenericType(type, typeof(IList<>), out typeArgs)) {
				// The output element type comes from targetType, which is the type
				// GetDataContractType produced, so a list of traits yields List<IDWrapper>. Each
				// element goes back through this method.
				var genericSer = GetType().GetMethod("SerializeList", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).MakeGenericMethod(typeArgs[0], targetType.GetGenericArguments()[0]);
				return genericSer.Invoke(this, new object[] { obj });
			} else if(IsGenericType(type, typeof(IDictionary<,>), out typeArgs)) {
				var genericSer = GetType().GetMethod("SerializeDictionary", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).MakeGenericMethod(typeArgs[0], typeArgs[1], targetType.GetGenericArguments()[0], targetType.GetGenericArguments()[1]);
				return genericSer.Invoke(this, new object[] { obj });
			} else if(IsTraitType(type)) {
				var trait = (ITrait)obj;
				return new IDWrapper(trait.ID);
			}

			return obj;
		}

		public object GetDeserializedObject(object obj, Type targetType) {
			if(obj == null) return null;
			var type = obj.GetType();

			// Values that need no conversion, such as primitives or types that already match, are
			// returned unchanged.
			if(targetType.IsInstanceOfType(obj)) {
				return obj;
			}

			Type[] typeArgs;
			// An observable collection target is built as ObservableCollectionAlias<T>, so a
			// concrete type is constructed below.
			if(IsGenericType(targetType, typeof(IObservableCollection<>), out typeArgs)) {
				targetType = typeof(ObservableCollectionAlias<>).MakeGenericType(typeArgs);
			}

			if(type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)
			   && IsGenericType(targetType, typeof(IList<>), out typeArgs)) {
				var typeArgsIn = obj.GetType().GetGenericArguments();
				var convItm = GetType().GetMethod("DeserializeList", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).MakeGenericMethod(typeArgsIn[0], typeArgs[0]);
				// DeserializeList is lazy, so elements are converted only when the target
				// constructor enumerates them.
				var intermediate = convItm.Invoke(this, new[] { obj });

				var interfaceType = typeof(IEnumerable<>).MakeGenericType(typeArgs[0]);
				// A bare IList<T> target cannot be constructed, so List<T> is used instead. Any
				// other target needs a constructor taking IEnumerable<T>, or an
				// InvalidOperationException follows.
				if(targetType.IsInterface) targetType = typeof(List<>).MakeGenericType(typeArgs);
				var ctor = targetType.GetConstructor(new[] { interfaceType });
				if(ctor == null) {
					throw new InvalidOperationException("suitable constructor not found");
				}
				return ctor.Invoke(new[] { intermediate });
			} else if(type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>)
			          && IsGenericType(targetType, typeof(IDictionary<,>), out typeArgs)) {
				var typeArgsIn = obj.GetType().GetGenericArguments();
				var convItm = GetType().GetMethod("DeserializeDictionary", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).MakeGenericMethod(typeArgsIn[0], typeArgsIn[1], typeArgs[0], typeArgs[1]);
				var intermediate = convItm.Invoke(this, new[] { obj });

				var interfaceType = typeof(IDictionary<,>).MakeGenericType(typeArgs);
				// The target needs a constructor taking IDictionary<K,V>. An interface target has
				// no constructor, so it ends in the exception below.
				var ctor = targetType.GetConstructor(new[] { interfaceType });
				if(ctor == null) {
					throw new InvalidOperationException("no suitable constructor found");
				}
				return ctor.Invoke(new[] { intermediate });
			} else if(type == typeof(IDWrapper) && IsTraitType(targetType)) {
				if(TraitRegistry == null) {
					throw new NullReferenceException("TraitRegistry must not be null for trait deserialization");
				}

				var wrap = (IDWrapper)obj;
				var tid = wrap.ID;

				// Example: the file stores "A", the map says "A" became "B" in version 2.0, and
				// ProjectFileVersion is 1.5, so "B" is looked up. A file of version 2.0 or later
				// keeps "A".
				if(RegisteredTraitChanges != null && RegisteredTraitChanges.ContainsKey(tid)) {
					var changes = RegisteredTraitChanges[tid];
					if(ProjectFileVersion < new Version(changes.Version)) {
						tid = changes.NewTraitID;
					}
				}
				// An ID that is absent from the registry, after any redirect, raises
				// TraitNotFoundException.
				var t = TraitRegistry[tid];
				if(t == null) {
					throw new TraitNotFoundException(tid);
				}
				return t;
			} else {
				// Any other pairing of serialized object and targetType is rejected rather than
				// returned unconverted.
				throw new InvalidOperationException("Invalid targetType for obj");
			}
		}

		/// <summary>
		/// Schema export and import are not supported: each of these members throws
		/// InvalidOperationException, so the surrogate serves only instance serialization and
		/// deserialization.
		/// </summary>
		public object GetCustomDataToExport(System.Reflection.MemberInfo memberInfo, Type dataContractType) {
			throw new InvalidOperationException();
		}

		public object GetCustomDataToExport(Type clrType, Type dataContractType) {
			throw new InvalidOperationException();
		}

		public void GetKnownCustomDataTypes(System.Collections.ObjectModel.Collection<Type> customDataTypes) {
			throw new InvalidOperationException();
		}

		public Type GetReferencedTypeOnImport(string typeName, string typeNamespace, object customData) {
			throw new InvalidOperationException();
		}

		public System.CodeDom.CodeTypeDeclaration ProcessImportedType(System.CodeDom.CodeTypeDeclaration typeDeclaration, System.CodeDom.CodeCompileUnit compileUnit) {
			throw new InvalidOperationException();
		}
		#endregion

		#region private methods
		private T GetDeserializedObject<T>(object obj) {
			return (T)GetDeserializedObject(obj, typeof(T));
		}

		private IDictionary<TKeyTo, TValTo> DeserializeDictionary<TKeyFrom, TValFrom, TKeyTo, TValTo>(IEnumerable<KeyValuePair<TKeyFrom, TValFrom>> d) {
			// ToDictionary throws ArgumentException if two keys are equal after conversion.
			return d.ToDictionary(e => GetDeserializedObject<TKeyTo>(e.Key), e => GetDeserializedObject<TValTo>(e.Value));
		}

		private IEnumerable<TTo> DeserializeList<TFrom, TTo>(IEnumerable<TFrom> e) {
			return e.Select(k => GetDeserializedObject<TTo>(k));
		}
		private List<TTo> SerializeList<TFrom, TTo>(IEnumerable<TFrom> e) {
			// Unlike DeserializeList, this materializes the list before the serializer sees it.
			return e.Select(a => (TTo)GetObjectToSerialize(a, typeof(TTo))).ToList();
		}
		private Dictionary<TKeyOut, TValOut> SerializeDictionary<TKeyIn, TValIn, TKeyOut, TValOut>(IEnumerable<KeyValuePair<TKeyIn, TValIn>> from) {
			return from.ToDictionary(tup => (TKeyOut)GetObjectToSerialize(tup.Key, typeof(TKeyOut)),
			                         tup => (TValOut)GetObjectToSerialize(tup.Value, typeof(TValOut)));
		}

		#region Generics Utilities
		private Type[] MapArgs(IEnumerable<Type> genericArgs) {
			return genericArgs.Select(GetDataContractType).ToArray();
		}

		private static bool IsTraitType(Type type) {
			return typeof(ITrait).IsAssignableFrom(type);
		}

		/// <summary>
		/// Checks the type's own generic definition first, then its interfaces, and returns the
		/// arguments of the first match. args is null when nothing matches.
		/// </summary>
		private static bool IsGenericType(Type type, Type genericType, out Type[] args) {
			if(type.IsGenericType && type.GetGenericTypeDefinition() == genericType) {
				args = type.GetGenericArguments();
				return true;
			}
			foreach(var i in type.GetInterfaces().Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == genericType)) {
				args = i.GetGenericArguments();
				return true;
			}
			args = null;
			return false;
		}
		#endregion
		#endregion
	}
}
