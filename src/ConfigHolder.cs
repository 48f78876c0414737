/*
 * Unity asset holding config files as serialized entries of name, raw bytes and file type.
 */
using UnityEngine;
using SimpleJson;

public class ConfigHolder : ScriptableObject {

    public ConfigFileInfo[] fileInfos;
}

[System.Serializable]
public class ConfigFileInfo
{
    public string fileName;
    public byte[] content;

    public ConfigFileType fileType;
}
