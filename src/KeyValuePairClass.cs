/*
 * A reference-type copy holding the key and value of a KeyValuePair.
 */
using System.Collections.Generic;

public sealed class KeyValuePairClass<K, V> {

	public readonly K Key;
	public readonly V Value;

	public KeyValuePairClass(KeyValuePair<K, V> pair) {
		Key = pair.Key;
		Value = pair.Value;
	}
}
