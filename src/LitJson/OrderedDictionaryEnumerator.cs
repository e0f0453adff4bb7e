/*
 * Adapts a generic enumerator of string-keyed JsonData pairs to the non-generic
 * IDictionaryEnumerator interface, so an ordered list can be walked like a Hashtable. Every
 * property reads the wrapped enumerator's current pair on demand.
 */
using System.Collections;
using System.Collections.Generic;

namespace LitJson 
{
	internal class OrderedDictionaryEnumerator : IEnumerator, IDictionaryEnumerator 
	{
		
		IEnumerator<KeyValuePair<string, JsonData>> list_enumerator;
		
		
		// Current IEnumerator property
		public object Current {
			// Boxes the current pair as a DictionaryEntry, as non-generic dictionary enumerators
			// do.
			get { return Entry; }
		}
		
		
		// Current IDictionaryEnumerator properties
		public DictionaryEntry Entry {
			get {
				KeyValuePair<string, JsonData> curr = list_enumerator.Current;
				return new DictionaryEntry (curr.Key, curr.Value);
			}
		}
		
		public object Key {
			get { return list_enumerator.Current.Key; }
		}
		
		public object Value {
			get { return list_enumerator.Current.Value; }
		}
		
		
		public OrderedDictionaryEnumerator (
			IEnumerator<KeyValuePair<string, JsonData>> enumerator) 
		{
			list_enumerator = enumerator;
		}
		
		
		// IEnumerator methods
		public bool MoveNext ()
		{
			return list_enumerator.MoveNext ();
		}
		
		public void Reset ()
		{
			list_enumerator.Reset ();
		}
	}
}
