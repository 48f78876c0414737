/// <summary>
/// Object kind bits; All equals U3dObj | NetObj, which is 3, combining both bits.
/// </summary>
public enum ObjAmbig{
	None = 0,
	U3dObj = 1,
	NetObj = 2,
	All	= U3dObj | NetObj,
};
