/*
 * Holds a payload with its endpoint string, and provides two lock-wrapped collections. The
 * dictionary guards single-key reads and writes with one private lock object, and the queue guards
 * enqueue and dequeue with another. Callers that need several dictionary operations to act as one
 * step can lock SyncRoot themselves around them.
 */
using System.Collections.Generic;
using System.Text;

public class NetPackage {
	
	public string _ipep;
	public DataBuffer _buffer;
	
	public NetPackage(string ipep, DataBuffer buffer) {
		_ipep = ipep;
		_buffer = buffer;
	}
}
	
public class SynchronizedDictionary<TKey, TValue> {
	
	private Dictionary<TKey, TValue> _dictionaryBase;

	private readonly object _syncRoot = new object();
	
	public SynchronizedDictionary() {
		this._dictionaryBase = new Dictionary<TKey, TValue>();
	}
	
	/// <summary>
	/// Builds text such as "[Count=2,a=1,b=2]" while holding the lock, so the count and the listed
	/// entries come from the same moment.
	/// </summary>
	public override string ToString() {
		StringBuilder sb = new StringBuilder();
		lock (_syncRoot) {
			sb.Append("[Count=");
			sb.Append(_dictionaryBase.Count);
			foreach (KeyValuePair<TKey, TValue> entry in _dictionaryBase) {
				sb.Append(',');
				sb.Append(entry.Key);
				sb.Append('=');
				sb.Append(entry.Value);
			}
			sb.Append("]");
		}
		return sb.ToString();
	}
	
	internal Dictionary<TKey, TValue> DictionaryBase {
		get { return _dictionaryBase; }
	}
	
	public Dictionary<TKey, TValue>.Enumerator GetEnumerator() {
		return _dictionaryBase.GetEnumerator();
	}

	/// <summary>
	/// Goes through the indexer, so adding a key that already exists overwrites its value instead
	/// of throwing.
	/// </summary>
	public void Add(TKey key, TValue val) {
		this[key] = val;
	}

	public bool Remove(TKey key) {
		lock (_syncRoot) {
			if (_dictionaryBase.Remove(key)) {
				return true;
			}
		}
		return false;
	}

	public void Clear() {
		lock (_syncRoot) {
			this._dictionaryBase.Clear();
		}
	}
	
	/// <summary>
	/// Swaps in the given dictionary as the new backing store without taking _syncRoot.
	/// </summary>
	public void Reset_NoLock(Dictionary<TKey, TValue> newData)
	{
		this._dictionaryBase = newData;
	}

	public bool ContainsKey(TKey key) {
		lock (_syncRoot) {
			return _dictionaryBase.ContainsKey(key);
		}
	}

	public Dictionary<TKey, TValue>.KeyCollection Keys {
		get {
			lock (_syncRoot) {
				return _dictionaryBase.Keys;
			}
		}
	}
	
	public Dictionary<TKey, TValue>.ValueCollection Values {
		get {
			lock (_syncRoot) {
				return _dictionaryBase.Values;
			}
		}
	}

	/// <summary>
	/// A missing key yields default(TValue), such as null or 0, rather than an exception.
	/// </summary>
	public TValue this[TKey key] {
		get {
			TValue val = default(TValue);
			lock (_syncRoot) {
				this._dictionaryBase.TryGetValue(key, out val);
			}
			return val;
		}
		set {
			lock (_syncRoot) {
				this._dictionaryBase[key] = value;
			}
		}
	}
	
	public int Count {
		get {
			lock (_syncRoot) {
				return _dictionaryBase.Count;
			}
		}
	}

	public object SyncRoot {
		get { return _syncRoot; }
	}
}

public class SynchronizedQueue<T> {
	private Queue<T> _q = new Queue<T>();
	private System.Object _syncObject = new System.Object();
	
	public SynchronizedQueue() {
	}
	
	/// <summary>
	/// The first unlocked check returns early on an empty queue. The check is repeated under the
	/// lock because another thread may have emptied the queue in between; an empty queue returns
	/// default(T).
	/// </summary>
	public T Dequeue() {
		
		if (_q.Count <= 0) {
			return default(T);
		}
		
		lock (_syncObject) {
			if (_q.Count <= 0) {
				return default(T);
			}
			return _q.Dequeue();
		}
	}
	
	public void Enqueue(T obj) {
		lock (_syncObject) {
			_q.Enqueue(obj);
		}
	}
	
	public int Count {
		get {
			return _q.Count;
		}
	}
}
