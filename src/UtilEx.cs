/*
 * Gathers static helpers used across the game: type checks for boxed numbers, validity tests that
 * treat inactive or disabled Unity objects as invalid, component caching and cloning, character
 * search by distance or view angle, floating pivot placement from collider height, list and Lua
 * helpers, debug dumps, and file work such as LZMA, zip and 7z archiving, directory clearing and
 * hashing. FindCharacter keeps a static scratch list between calls, and MakeDebugString reuses a
 * static StringBuilder. GetFloatingPivot calls ResetFloatingPivot, which uses
 * GetInteractiveCollider and GetColliderHeight. CompressFileLZMA writes the header that
 * DecompressFileLZMA reads.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Diagnostics;
using Shared;
using SevenZip.Compression;
using LZMA = SevenZip.Compression.LZMA;
using SimpleJson;
using LuaInterface;

public static class UtilEx
{
	/// <summary>
	/// Equals (0, -10000, 0); it is a public static field and not readonly, so any code can
	/// reassign it.
	/// </summary>
	public static Vector3 INVALID_POS = Vector3.down*10000f;

	#region Math

	/// <summary>
	/// Matches the eight boxed signed and unsigned integer types; char and boxed enums do not
	/// match.
	/// </summary>
	public static bool IsInteger(ValueType value)
	{
		return value is sbyte || value is Int16 || value is Int32 || value is long
			|| value is byte || value is UInt16 || value is UInt32 || value is ulong;
	}

	public static bool IsFloat(ValueType value)
	{
		return value is float || value is double || value is decimal;
	}

	/// <summary>
	/// Accepts any object and is true exactly when IsInteger or IsFloat would be; null gives false.
	/// </summary>
	public static bool IsNumberic(object value)
	{
		return value is sbyte || value is Int16 || value is Int32 || value is long
			|| value is byte || value is UInt16 || value is UInt32 || value is ulong
			|| value is float || value is double || value is decimal;
	}

	#endregion

	#region Component & GameObject

	/// <summary>
	/// These overloads test activeSelf rather than activeInHierarchy, so an object under an
	/// inactive parent still counts as valid; a dead character is invalid as well.
	/// </summary>
	public static bool IsValid(FightableCharacter cha)
	{
		return cha!=null && !cha.isDead && cha.gameObject.activeSelf;
	}

	public static bool IsValid(Transform tr)
	{
		return tr!=null && tr.gameObject.activeSelf;
	}

	public static bool IsValid(GameObject go)
	{
		return go!=null && go.activeSelf;
	}

	public static bool IsValid(Collider com)
	{
		return com!=null && com.enabled;
	}

	public static bool IsValid(Behaviour com)
	{
		return com!=null && com.enabled;
	}

	/// <summary>
	/// Expects at least three comma-separated parts, e.g. "1,2.5,3" gives (1, 2.5, 3); extra parts
	/// are ignored and numbers are parsed with the current culture.
	/// </summary>
	public static Vector3 ParseVector3(string v)
	{
		var s=v.Split(',');
		return new Vector3(Convert.ToSingle(s[0]),Convert.ToSingle(s[1]),Convert.ToSingle(s[2]));
	}

	/// <summary>
	/// Writes the x,y,z form ParseVector3 reads, formatting each number with the current culture.
	/// </summary>
	public static string FormatVector3(Vector3 v)
	{
		return string.Format("{0},{1},{2}",v.x,v.y,v.z);
	}

	/// <summary>
	/// Looks up the component only while result is still null, so a cached reference is kept even
	/// when a different GameObject is passed; returns whether result ends up set.
	/// </summary>
	public static bool GetComponentAndAssignOnce<T>(this GameObject go, ref T result) where T:Component
	{
		if(go!=null && result==null) {
			result = go.GetComponent<T>();
		}

		return result!=null;
	}

	/// <summary>
	/// Searches the object and its children only when the direct lookup leaves result null.
	/// </summary>
	public static bool GetComponentInChildrenAndAssignOnce<T>(this GameObject go, ref T result) where T:Component
	{
		if(!GetComponentAndAssignOnce(go,ref result)) {
			result = go.GetComponentInChildren<T>();
		}

		return result!=null;
	}

	/// <summary>
	/// Unlike the two methods above, this is not an extension method; an existing array, even an
	/// empty one, is kept and reported as found.
	/// </summary>
	public static bool GetComponentsInChildrenAndAssignOnce<T>(GameObject go, ref T[] result) where T:Component
	{
		if(go!=null && result==null) {
			result = go.GetComponentsInChildren<T>();
		}

		return result!=null;
	}

	// 复制组件
	public static Component CloneComponent(Component com, GameObject owner)
	{
		// Adds a component of the runtime type, then copies only public fields by reflection;
		// properties and non-public fields keep the new component's defaults.
		var t=com.GetType();
		var newCom=owner.AddComponent(t);

		// copy field
		var fs = t.GetFields();
		foreach(var f in fs) {
			f.SetValue(newCom,f.GetValue(com));
		}

		return newCom;
	}

	#endregion

	#region Transform

	/// <summary>
	/// Zero or a negative value on any axis, including a mirrored scale, counts as invalid.
	/// </summary>
	public static bool IsValidScale(Vector3 scale)
	{
		return scale.x>0f && scale.y>0f && scale.z>0f;
	}

	#endregion

	#region Character

	/// <summary>
	/// Scratch list shared by every FindCharacter call; it is cleared before each call returns, so
	/// each call starts with it empty.
	/// </summary>
	private static List<FightableCharacter> availableCharacters=new List<FightableCharacter>();

	/// <summary>
	/// Measures each valid character's distance to center minus its bodyRadius, which can be
	/// negative inside the body. Closest keeps the smallest distance and Farthest the largest, and
	/// on a tie the later character wins. Random gathers every character in range and picks one,
	/// and any other mode returns null. Example: center at the origin, a character at (3,0,4) with
	/// bodyRadius 1 gives 4, which passes a radius of 5.
	/// </summary>
	public static FightableCharacter FindCharacter(this List<FightableCharacter> characters, Vector3 center,
												   float radius=float.MaxValue, CharacterFindMode mode=CharacterFindMode.Closest)
	{
		if(characters.Count==0) {
			return null;
		}

		FightableCharacter result=null;
		float? distance=null;
		for(int i=0;i<characters.Count;i++) {
			var cha=characters[i];
			if(!cha.IsValid()) {
				continue;
			}

			var v = center - cha.transform.position;
			var dist=v.magnitude-cha.bodyRadius;
				
			if(dist<=radius) {
				// Every in-range character is collected, but only Random mode reads the list.
				availableCharacters.Add(cha);
				if(mode==CharacterFindMode.Closest && distance!=null && dist>distance.Value) {
					continue;
				}

				if(mode==CharacterFindMode.Farthest && distance!=null && dist<distance.Value) {
					continue;
				}

				if(mode!=CharacterFindMode.Closest && mode!=CharacterFindMode.Farthest) {
					continue;
				}

				distance=dist;
				result=cha;
			}
		}

		if(mode==CharacterFindMode.Random) {
			int count=availableCharacters.Count;
			if(count==1) {
				result = availableCharacters[0];
			}
			else if(count>1) {
				// Range with int arguments excludes the maximum, so the index runs from 0 to
				// count-1.
				result = availableCharacters[UnityEngine.Random.Range(0,count)];
			}
		}

		availableCharacters.Clear();

		return result;
	}

	/// <summary>
	/// Returns the valid character whose direction from ceter lies closest to dir, among those
	/// within the lock distance and angle; a character exactly at ceter is returned at once.
	/// </summary>
	public static FightableCharacter FindOpponentToLock(List<FightableCharacter> characters, Vector3 ceter, Vector3 dir,
													    AutoLockInfo lockInfo)
	{
		if(characters.Count==0) {
			return null;
		}

		FightableCharacter result=null;
		// minCosAngle holds the squared lock distance and is compared with sqrMagnitude:
		// lockInDistance 5 gives 25, which an offset of (3,0,4) just reaches.
		float minCosAngle=lockInfo.lockInDistance*lockInfo.lockInDistance;
		float maxCosWorld=MathHelper.CosDegree(lockInfo.lockInAngle);
		for(int i=0;i<characters.Count;i++) {
			var cha=characters[i];
			if(!cha.IsValid()) {
				continue;
			}

			var v = cha.transform.position - ceter;
			if(v==Vector3.zero) {   // 正好在其“中间位置”
				result=cha;
				break;
			}

			if(v.sqrMagnitude<=minCosAngle) {
				var cosWorld=Vector3.Dot(dir,v.normalized);
				if(cosWorld>=maxCosWorld) {
					result=cha;
					// Raising the threshold to the accepted cosine means a later character
					// replaces this one only at an equal or smaller angle to dir.
					maxCosWorld=cosWorld;
				}
			}
		}
		
		return result;
	}

	public static Transform GetFloatingPivot(this Transform root, string name, float heightOffset=0f)
	{
		// An existing pivot is returned unchanged; heightOffset is applied only when the pivot is
		// created here.
		var pivot=root.FindChild(name);
		if(pivot==null) {
			pivot = new GameObject(name).transform;
			pivot.AttachToParent(root,false);
			ResetFloatingPivot(pivot,heightOffset);
		}

		return pivot;
	}

	// 重置位置
	public static void ResetFloatingPivot(this Transform pivot, float heightOffset=0f)
	{
		// Places the pivot straight above its parent's origin, in the parent's local space, at
		// heightOffset plus the height of the parent's interactive collider: a CharacterController
		// of height 2 with offset 0.5 gives (0, 2.5, 0). With no parent or no collider, only the
		// offset is used.
		float height=heightOffset;
		var col = pivot.parent ? UtilEx.GetInteractiveCollider(pivot.parent.gameObject) : null;
		if(col!=null) {
			height += UtilEx.GetColliderHeight(col);
		}

		var v=Vector3.up * height;
		pivot.localPosition = v;
	}

	// 获取可交互的碰撞体
	public static Collider GetInteractiveCollider(GameObject go)
	{
		// Prefers the object's own collider unless it is a trigger. Otherwise returns the first
		// non-trigger collider on the object or its children, inactive ones included. If none is
		// found, the own collider is returned, whether it is a trigger or null.
		var result=go.GetComponent<Collider>();
		if(result==null || result.isTrigger) {
			var cols=go.GetComponentsInChildren<Collider>(true);
			foreach(var c in cols) {
				if(c!=null && !c.isTrigger) {
					return c;
				}
			}
		}
		
		return result;
	}

	public static float GetColliderHeight(Collider col)
	{
		// CharacterController is checked first; other types such as capsule and mesh colliders
		// return 0, and sizes are local values without transform scale.
		var col1 = col as CharacterController;
		if(col1!=null) {
			return col1.height;
		}

		var col2 = col as BoxCollider;
		if(col2!=null) {
			return col2.size.y;
		}

		var col3 = col as SphereCollider;
		if(col3!=null) {
			return col3.radius*2f;
		}

		return 0f;
	}

	#endregion

	#region AI

	// 自身(self)是否位于(target)前方
	public static bool IsInFrontOf(Transform self, Transform target, float cosAngle)
	{
		// dir points from target to self and is tested against target.forward; cosAngle 0.5
		// accepts up to 60 degrees off forward, and coinciding positions give false.
		var dir=self.position-target.position;
		return dir!=Vector3.zero && Vector3.Dot(dir.normalized,target.forward)>=cosAngle;
	}

	// 自身(self)是否位于(target)背后
	public static bool IsInBackOf(Transform self, Transform target, float cosAngle)
	{
		var dir=self.position-target.position;
		// Same test, against the reverse of target.forward.
		return dir!=Vector3.zero && Vector3.Dot(dir.normalized,-target.forward)>=cosAngle;
	}

	/// <summary>
	/// Linear search by name; the first match wins, and null means no state has that name.
	/// </summary>
	public static AIBehavior.BaseState FindState(this List<AIBehavior.BaseState> states, string name)
	{
		for(int i=0;i<states.Count;i++) {
			if(states[i].name==name) {
				return states[i];
			}
		}

		return null;
	}

	#endregion

	#region Generic

	public static T GetValueByIndex<T>(this List<T> list, int idx, T defaultValue = default(T))
	{
		// 默认值列表为空，则返回默认值
		if(list.Count==0) {
			return defaultValue;
		}

		// An index past the end clamps to the last element: for [5, 6], idx 3 gives 6.
		return idx<list.Count ? list[idx] : list[list.Count-1];
	}

	#endregion

	#region Dump

	public static void PrintJsonObject(string header, JsonObject jsobj)
	{
		if(jsobj==null) {
			UnityEngine.Debug.Log(header);
			return;
		}

		// With more than one part, each part is logged on its own, numbered from PART01.
		var parts=jsobj.ToStringParts();
		if(parts.Count>1) {
			UnityEngine.Debug.Log(string.Format("{0}, too large, split {1} parts:",header,parts.Count));

			for(int i=0;i<parts.Count;i++) {
				DebugEx.LogFormatted("----[PART{0:D2}]:{1}",i+1,parts[i]);
			}
		}
		else {
			UnityEngine.Debug.Log(string.Format("{0}:{1}",header,jsobj));
		}
	}

	public static string DumpLuaStack()
	{
		// Runs debug.traceback inside the Lua state and returns its first result, or null when
		// that result is not a string.
		var result=LuaScriptMgr.Instance.DoString("return debug.traceback()");
		return result[0] as string;
	}

	#endregion

	#region LuaFramework

	public static LuaTable NewLuaTable(int arrayCap=0,int dictCap=0)
	{
		return LuaScriptMgr.Instance.lua.NewTable(arrayCap,dictCap);
	}

	#endregion

	#region Generic

	static StringBuilder text=new StringBuilder();
	/// <summary>
	/// Returns an empty string unless debug logging is enabled at Normal level; otherwise it clears
	/// the shared builder and produces text such as {a=1,b=2}.
	/// </summary>
	public static string MakeDebugString<TKey,TVal>(Dictionary<TKey,TVal> dic)
	{
		string result=string.Empty;
		if(DebugEx.enabled && DebugEx.logLevel==DebugEx.LogLevel.Normal) {
			text.Length=0;
			text.Append("{");

			foreach(var kv in dic) {
				// A length above 1 means an entry already follows the opening brace, so a
				// separator is needed.
				if(text.Length>1) {
					text.Append(",");
				}

				text.AppendFormat("{0}={1}",kv.Key,kv.Value);
			}
	
			text.Append("}");
			result = text.ToString();
		}

		return result;
	}

	#endregion

	#region File
	
	/// <summary>
	/// Trims slashes from each part and joins the parts with single slashes, adding no slash before
	/// an empty part: ("a/", "/b", "") gives "a/b". Platform directory separators are then turned
	/// into slashes.
	/// </summary>
	public static string CombineUrl(params string[] urls)
	{
		string result=string.Empty;

		foreach(var u in urls) {
			if(result.Length>0 && u.Length>0) {
				result+='/';
			}

			result += u.Trim('/');
		}

		result = result.Replace(Path.DirectorySeparatorChar,'/');

		return result;
	}

	public static void CompressFileLZMA(string inFile, string outFile) 
	{
		// Output layout is the encoder properties, then the input length as 8 BitConverter bytes,
		// then the compressed data; DecompressFileLZMA reads them in this order, so both must
		// change together.
		LZMA.Encoder coder = new LZMA.Encoder();
		FileStream input = new FileStream(inFile, FileMode.Open);
		FileStream output = new FileStream(outFile, FileMode.Create);

		// Write the encoder properties
		coder.WriteCoderProperties(output);

		// Write the decompressed file size.
		output.Write(System.BitConverter.GetBytes(input.Length), 0, 8);

		// Encode the file.
		coder.Code(input, output, input.Length, -1, null);
		output.Flush();
		output.Close();
		input.Close();
	}

	public static void DecompressFileLZMA(string inFile, string outFile) 
	{
		LZMA.Decoder coder = new LZMA.Decoder();
		FileStream input = new FileStream(inFile, FileMode.Open);
		FileStream output = new FileStream(outFile, FileMode.Create);

		// Read the decoder properties
		byte[] properties = new byte[5];
		// Reads the header in the order CompressFileLZMA writes it: 5 property bytes, then the
		// 8-byte uncompressed length passed to the decoder as the output size.
		input.Read(properties, 0, 5);

		// Read in the decompress file size.
		byte[] fileLengthBytes = new byte[8];
		input.Read(fileLengthBytes, 0, 8);
		long fileLength = BitConverter.ToInt64(fileLengthBytes, 0);

		// Decompress the file.
		coder.SetDecoderProperties(properties);
		coder.Code(input, output, input.Length, fileLength, null);
		output.Flush();
		output.Close();
		input.Close();
	}

	public static void ZipFolder(string sourceDir, string outFile)
	{
		lzip.compressDir(sourceDir, 9, outFile, false);
	}

	public static void SevenZipFolder(string sourceDir, string outFile)
	{
		// Runs the external 7z program with the add command and both paths in quotes; the call
		// blocks until the process exits, and its exit code is not read.
		string cmd="7z";
		string args = "a \"" + outFile + "\" \"" + sourceDir + "\"";
		var startInfo = new ProcessStartInfo();
		startInfo.FileName = cmd;
		startInfo.Arguments = args;
		startInfo.WindowStyle = ProcessWindowStyle.Hidden;
		startInfo.UseShellExecute = false;
		startInfo.ErrorDialog = true;
		
		UnityEngine.Debug.Log(startInfo.FileName + " " + startInfo.Arguments);
		Process p = Process.Start(startInfo);	
		p.WaitForExit();
		p.Close();
	}

	public static void ZipFile(string inFile, string outFile)
	{
		lzip.compress_File(9, outFile, inFile, false, string.Empty, string.Empty);
	}

	public static int UnzipFile(string inFile, string outPath)
	{
		// A one-element array stands in for the progress argument that the other overloads take
		// from the caller.
		int[] procedure = new int[1];
		return lzip.decompress_File(inFile, outPath, procedure, null, null);
	}

	public static int UnzipFile(string inFile, string outPath, int[] progress)
	{
		return lzip.decompress_File(inFile, outPath, progress, null, null);
	}

	public static int UnzipFile(string inFile, string outPath, int[] progress, byte[] FileBuffer, int[] proc)
	{
		return lzip.decompress_File(inFile, outPath, progress, FileBuffer, proc);
	}

	public static byte[] DecompressBuffer(byte[] source)
	{
		byte[] outBuffer=new byte[0];
		lzip.decompressBuffer(source,ref outBuffer);
		return lzip.decompressBuffer(source);
	}

	public static byte[] Entry2Buffer(string zipArchive, string entry)
	{
		return lzip.entry2Buffer(zipArchive,entry,null);
	}

	public static void ClearDirectory(string path)
    {
		ClearDirectory(path,new List<string>());
    }

	/// <summary>
	/// Deletes top-level files whose names are not in exceptFiles, matched case-sensitively by file
	/// name only. Then deletes every subdirectory recursively, including any excepted names inside
	/// them. A missing path does nothing.
	/// </summary>
	public static void ClearDirectory(string path,List<string> exceptFiles)
	{
		if(Directory.Exists(path)) {
		    Array files = Directory.GetFiles(path);
	        if (files != null) {
		        for (int i = 0; i < files.Length; i++) {
					if(exceptFiles.Contains(Path.GetFileName((string)files.GetValue(i)))) {
						continue;
					}

	                File.Delete((string)files.GetValue(i));
	            } 
	        }
	
	        Array directories = Directory.GetDirectories(path);
	        if (directories != null) {
		        for (int i = 0; i < directories.Length; i++) {
	                Directory.Delete((string)directories.GetValue(i), true);
	            } 
	        }
	    }
	}

	public static string MD5File(string file)
    {
        // A missing file yields an empty string rather than a hash.
        if (File.Exists(file)) {
            return SimpleFramework.Util.md5file(file);
        }
        return string.Empty;
    }

	public static string HumanReadableFilesize(double size) 
	{
		String[] units = new String[] { "B", "KB", "MB", "GB", "TB", "PB" };
		double mod = 1024d;
		int iter = 0;
		
		// Divides by 1024 until the value drops below it: 1536 gives "1.50KB", and 500 gives
		// "500.00B".
		while(size>=mod) {
			size /= mod;
			iter++;
		}
		
		return String.Format("{0:F2}", size) + units[iter];
	}

	public static int GetNowTimeStamp()
	{
		var dt= DateTime.Now;   
		// Seconds since the Unix epoch in UTC, truncated to int.
		var ts = (int)(dt.ToUniversalTime().Subtract(new DateTime(1970, 1, 1))).TotalSeconds;  //Unix时间戳格式
		return ts;
	}

	public static string GetTimeStampUrlFormat(string rawName)
	{
		// Appends the current timestamp as a v query parameter, so the result changes once per
		// second.
		var result = rawName+"?v="+GetNowTimeStamp();
		return result;
	}

	#endregion
}
