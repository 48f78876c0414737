/*
 * Holds a monster's encrypted base HP and attack, plus a tag-and-level key with a comparer so that
 * pair can serve as a dictionary key.
 */
using System.Collections.Generic;

public class MonsterAttrData {
	public class Key {
		public class Comparer : IEqualityComparer<Key> {
			public bool Equals(Key x, Key y) {
				return x.tag == y.tag && x.level == y.level;
			}
			public int GetHashCode(Key obj) {
				return obj.tag.GetHashCode() ^ obj.level.GetHashCode();
			}
		}

		public string tag;
		public int level;
	}

	public EncryptedFloat basicHP = 0f;
	public EncryptedFloat basicAttack = 0f;

	public MonsterAttrData(){}
}
