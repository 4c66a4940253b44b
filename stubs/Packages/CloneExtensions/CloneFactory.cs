// Stand-in for the NuGet package CloneExtensions, which is not served here.
using System.Collections;
using System.Reflection;

namespace CloneExtensions;

/// <summary>Reflection based deep copy.</summary>
public static class CloneFactory
{
    private static readonly MethodInfo MemberwiseCloneMethod =
        typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic)!;

    /// <summary>
    /// Returns a deep copy of <paramref name="source"/>: strings and value types are copied as they are;
    /// arrays, lists, dictionaries and other collections are copied element by element; other objects get
    /// a new instance whose public settable properties and public fields are deep copied. An object reached
    /// twice (or in a cycle) is copied once, so the copy has the same shape as the original.
    /// </summary>
    public static T GetClone<T>(this T source) =>
        (T)Clone(source, new Dictionary<object, object>(ReferenceEqualityComparer.Instance))!;

    private static object? Clone(object? source, Dictionary<object, object> copies)
    {
        if (source is null) return null;

        var type = source.GetType();
        if (type.IsValueType || source is string || source is Type || source is Delegate) return source;
        if (copies.TryGetValue(source, out var done)) return done;

        switch (source)
        {
            case Array array:
                return CloneArray(array, copies);

            case IDictionary dictionary when !dictionary.IsReadOnly && NewCollection(source, type) is IDictionary dictionaryCopy:
                copies[source] = dictionaryCopy;
                foreach (DictionaryEntry entry in dictionary)
                    dictionaryCopy.Add(Clone(entry.Key, copies)!, Clone(entry.Value, copies));
                return dictionaryCopy;

            case IList list when !list.IsReadOnly && !list.IsFixedSize && NewCollection(source, type) is IList listCopy:
                copies[source] = listCopy;
                foreach (var item in list)
                    listCopy.Add(Clone(item, copies));
                return listCopy;
        }

        var genericCollection = type.GetInterfaces().FirstOrDefault(i =>
            i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ICollection<>));
        if (genericCollection is not null && source is IEnumerable items)
        {
            var isReadOnly = (bool)genericCollection.GetProperty(nameof(ICollection<object>.IsReadOnly))!.GetValue(source)!;
            if (!isReadOnly && NewCollection(source, type) is { } collectionCopy)
            {
                copies[source] = collectionCopy;
                var add = genericCollection.GetMethod(nameof(ICollection<object>.Add))!;
                foreach (var item in items)
                    add.Invoke(collectionCopy, [Clone(item, copies)]);
                return collectionCopy;
            }
        }

        return CloneObject(source, type, copies);
    }

    private static Array CloneArray(Array array, Dictionary<object, object> copies)
    {
        var copy = (Array)array.Clone();
        copies[array] = copy;
        var elementType = array.GetType().GetElementType()!;
        if (elementType.IsValueType || elementType == typeof(string) || array.Length == 0) return copy;

        var indices = new int[array.Rank];
        for (var d = 0; d < array.Rank; d++) indices[d] = array.GetLowerBound(d);
        for (var n = 0; n < array.Length; n++)
        {
            copy.SetValue(Clone(array.GetValue(indices), copies), indices);
            for (var d = array.Rank - 1; d >= 0; d--)
            {
                if (++indices[d] <= array.GetUpperBound(d)) break;
                indices[d] = array.GetLowerBound(d);
            }
        }
        return copy;
    }

    /// <summary>An empty instance of the collection's type, with the same comparer when it has one.</summary>
    private static object? NewCollection(object source, Type type)
    {
        var comparer = type.GetProperty("Comparer", BindingFlags.Instance | BindingFlags.Public);
        if (comparer is not null && type.GetConstructor([comparer.PropertyType]) is { } withComparer)
            return withComparer.Invoke([comparer.GetValue(source)]);
        return NewInstance(type);
    }

    private static object? NewInstance(Type type) =>
        type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) is { } ctor
            ? ctor.Invoke(null)
            : null;

    private static object CloneObject(object source, Type type, Dictionary<object, object> copies)
    {
        // A type without a parameterless constructor starts as a shallow copy; its public members are then deep copied.
        var copy = NewInstance(type) ?? MemberwiseCloneMethod.Invoke(source, null)!;
        copies[source] = copy;

        foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
            field.SetValue(copy, Clone(field.GetValue(source), copies));

        foreach (var property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
        {
            if (property.GetIndexParameters().Length > 0 || property.GetGetMethod() is null || property.GetSetMethod() is null)
                continue;
            property.SetValue(copy, Clone(property.GetValue(source), copies));
        }
        return copy;
    }
}
