using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using YamlDotNet.RepresentationModel;

/// <summary>
/// The dependency half of ResourceManager: each main bundle's dependencies come from the YAML
/// manifest beside it (&lt;bundle&gt;.manifest, its "Dependencies" list), read once per bundle
/// name. A bundle with no manifest has no dependencies.
/// </summary>
public partial class ResourceManager
{
	IEnumerator LoadDependencies(Resource resource)
	{
		List<string> dependencies;
		if (!mainAssetDependencies.TryGetValue(resource.assetBundleName, out dependencies))
		{
			WWW www = new WWW(ResourcePathUtil.GetMainResFullPath(resource) + ".manifest");
			yield return www;
			// Checked again: another load of the same bundle may have read the manifest meanwhile.
			if (!mainAssetDependencies.TryGetValue(resource.assetBundleName, out dependencies))
			{
				dependencies = string.IsNullOrEmpty(www.error) ? ReadManifestDependencies(www.text) : new List<string>();
				mainAssetDependencies[resource.assetBundleName] = dependencies;
			}
			www.Dispose();
		}
		foreach (string dependency in dependencies)
		{
			LoadDependency(resource, dependency);
		}
		resource.CheckLoadCompleted();
	}

	private static List<string> ReadManifestDependencies(string manifest)
	{
		List<string> dependencies = new List<string>();
		YamlStream yaml = new YamlStream();
		yaml.Load(new StringReader(manifest));
		if (yaml.Documents.Count == 0)
		{
			return dependencies;
		}
		YamlMappingNode root = yaml.Documents[0].RootNode as YamlMappingNode;
		YamlNode node;
		if (root != null && root.Children.TryGetValue(new YamlScalarNode("Dependencies"), out node) && node is YamlSequenceNode)
		{
			foreach (YamlNode item in (YamlSequenceNode)node)
			{
				// The manifest names each dependency by its build path; the cell needs the file name.
				dependencies.Add(Path.GetFileName(((YamlScalarNode)item).Value));
			}
		}
		return dependencies;
	}
}
