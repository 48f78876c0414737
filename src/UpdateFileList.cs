/*
 * Fetches a version list text through UnityEngine.WWW, parses it into UpdateFileCell entries, and
 * can write those entries back to disk. The constructor picks the source and starts the download
 * at once. For a local list it uses the saved copy under ResourceUpdater.savePath if that file
 * exists, otherwise the streamingPath copy. For a remote list it uses remoteUrl plus the path. The
 * caller polls MoveNext until it returns false; the first successful completion fills list.
 * DeleteItem then prunes entries by fname, and SaveLocal rewrites what remains, for local lists
 * only.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;

internal class UpdateFileList : IEnumerator
{
    public string path;
    public string fpath;
    public string fname;
    /// <summary>
    /// Set true on the first successful download, reset to false if parsing throws, and left false
    /// when the download reports an error.
    /// </summary>
    public bool exist = false;
    public List<UpdateFileCell> list = new List<UpdateFileCell>();
    public UnityEngine.WWW www;

    /// <summary>
    /// Guards the parse, since MoveNext can still be called after the download is done and would
    /// otherwise add every entry again.
    /// </summary>
    private bool readed;
    private bool isLocal;
    /// <summary>
    /// Set only for local lists; SaveLocal writes to this path relative to
    /// ResourceUpdater.savePath.
    /// </summary>
    string rPath;

    bool timeout = false;
    long timeoutTimer = 0;

    public bool isZipFile = false;
    public string zipFileEntry = null;

    /// <summary>
    /// 下载或读取txt
    /// </summary>
    /// <param name="fpath">路径</param>
    /// <param name="local">本地路径</param>
    /// <param name="remoteUrl">远程服务器地址</param>
    public UpdateFileList(string fpath, bool local, string remoteUrl)
    {
        // For "res/version.txt" path becomes "res" and fname "version.txt"; path is stored in
        // every parsed UpdateFileCell.
        path = Path.GetDirectoryName(fpath);
        this.fpath = fpath;//文件名
        fname = Path.GetFileName(this.fpath);

        string url = null;
        if (local)//外面传进来是否是本地
        {
            //文件下载的临时目录保存，for android
            url = Path.Combine(ResourceUpdater.savePath, fpath);

            if (!File.Exists(url))
            {
                //本地下载的streamingAssets地址
                url = Path.Combine(ResourceUpdater.streamingPath, fpath);
            }
            url = ResourcePathUtil.CheckLocalPathAvailable(url);
        }
        else
        {
            // Only the local parameter changes here, so this.fpath keeps its original separators;
            // "res\\a.txt" becomes the URL remoteUrl/res/a.txt.
            fpath = fpath.Replace('\\', '/');
            url = string.Format("{0}/{1}", remoteUrl, fpath);
            url = UtilEx.GetTimeStampUrlFormat(url);
        }

        // The request starts immediately, so isZipFile and zipFileEntry must be set right after
        // construction, before the download completes.
        www = new UnityEngine.WWW(url);



        readed = false;
        isLocal = local;
        if (isLocal)
        {
            rPath = fpath;
        }

        isZipFile = false;
    }

    //以下实现IEnumerator接口
    void IEnumerator.Reset()
    { }
    object IEnumerator.Current
    {
        // Always 0; callers only use MoveNext's result.
        get { return 0; }
    }

    /// <summary>
    /// 这个是ienumerator重写的，每帧都会调用，判断文件是否下载完成，如果是，则加载
    /// 这个是下载url的list啊
    /// </summary>
    /// <returns></returns>
    public bool MoveNext()
    {
        if (www.isDone)
        {
            TimeInfoManager.StopTimer(timeoutTimer);

            if (string.IsNullOrEmpty(www.error))
            {
                //如果文件读完了就退出
                if (readed == false)
                {
                    readed = true;
                    exist = true;
                    try
                    {
                        //读取内存中存储的txt文件信息转换成文本格式
                        string txt = www.text;
                        // The bytes are first saved to savePath/fname, then the named entry is
                        // read back from that zip and decoded with Encoding.Default.
                        if (isZipFile)
                        {
                            float time = UnityEngine.Time.realtimeSinceStartup;

                            //先写成Zip文件保存至本地
                            File.WriteAllBytes(Path.Combine(ResourceUpdater.savePath, fname), www.bytes);
                            //读取Zip文件Entry中原始Buffer
                            byte[] buffer = UtilEx.Entry2Buffer(Path.Combine(ResourceUpdater.savePath, fname), zipFileEntry);
                            //转换为文本
                            txt = Encoding.Default.GetString(buffer);

                            UnityEngine.Debug.Log(string.Format("----- UpdateFileList write file {0} cost time：{1}s", fname, UnityEngine.Time.realtimeSinceStartup - time));
                        }

                        float readTime = UnityEngine.Time.realtimeSinceStartup;


                        //把各部分内容分隔开存储到数组
                        string[] content = txt.Split('\n');
                        string s = string.Empty;
                        //循环需要循序的文件
                        for (int i = 0; i < content.Length; i++)
                        {
                            // Skips blank lines, such as the empty element a trailing newline
                            // leaves after Split.
                            if (string.IsNullOrEmpty(content[i])) continue;

                            //|作为文件名、长度和MD5码的分隔
                            string[] item = content[i].Split('|');

                            // "a.ab|1024|abc\r" yields rpath "a.ab", len 1024 and md5 "abc". A
                            // line with fewer than three fields or a non-numeric length throws,
                            // the catch below sets exist false, and cells added from earlier lines
                            // stay in list.
                            string rpath = item[0];            //文件名
                            long len = Convert.ToInt64(item[1]);   //文件长度
                            string md5 = item[2].TrimEnd('\r');  //md5校验码
                            string tabSymbol = string.Empty;    //制表符
                            long zipLen = 0;

                            //S-系列文件增加制表符信息
                            if (item.Length >= 5)
                            {
                                if (!string.IsNullOrEmpty(item[3]))
                                    tabSymbol = item[3].ToString().TrimEnd('\r');
                                if (!string.IsNullOrEmpty(item[4]))
                                    zipLen = Convert.ToInt64(item[4].TrimEnd('\r'));

                            }


                            //把文件的信息加进去，本身对象是一个类
                            list.Add(new UpdateFileCell(path, rpath, len, md5, tabSymbol, zipLen));
                        }

                        UnityEngine.Debug.Log(string.Format("----- UpdateFileList loadtxt file {0}, {1} cost time：{2}s, isLocal:{3}", fpath, path, UnityEngine.Time.realtimeSinceStartup - readTime, isLocal));
                    }
                    catch (Exception) { exist = false; DebugEx.LogWarningFormatted("version file read error:{0}", www.url); }
                }
            }
            else
            {
                //无法获取的
                DebugEx.LogWarning("get version list:" + www.url);
                DebugEx.LogWarning(www.error);
            }
        }
        // True only while the request is still running; once done, success or error, iteration
        // ends.
        return (!www.isDone) && (!timeout);
    }

    /// <summary>
    /// 从lsit里面把下载的文件传进来，把列表里面下载过的删除
    /// </summary>
    /// <param name="cell">Cell.</param>
    public void DeleteItem(UpdateFileCell cell)
    {
        //进行匹配，看文件是否在列表中
        UpdateFileCell temp = list.Find(item => { return item.fname == cell.fname; });

        if (cell != null)
        {
            list.Remove(temp);
        }
    }

    /// <summary>
    /// Does nothing for remote lists. An existing file is deleted before being recreated.
    /// </summary>
    public void SaveLocal()
    {
        if (isLocal)
        {
            float time = UnityEngine.Time.realtimeSinceStartup;

            string lpath = Path.Combine(ResourceUpdater.savePath, rPath);
            lpath = ResourcePathUtil.CheckLocalPathSeparator(lpath);
            if (File.Exists(lpath))
            {
                File.Delete(lpath);
            }

            FileStream fso = new FileStream(lpath, FileMode.Create);
            StreamWriter writer = new StreamWriter(fso);

            for (int i = 0; i < list.Count; i++)
            {
                string line1 = list[i].fname;
                string line2 = list[i].len.ToString();
                string line3 = list[i].md5.TrimEnd('\r');

                // Writes the same name|len|md5 layout that MoveNext parses, so the saved file can
                // be read back as a local list; tab symbol and zip length are not written.
                writer.WriteLine(line1 + "|" + line2 + "|" + line3);
            }

            DebugEx.Log("save temp version:" + lpath);
            DebugEx.Log("savepath:" + ResourceUpdater.savePath);

            writer.Close();
            fso.Close();
            UnityEngine.Debug.Log(string.Format("===>>> UpdateFileList save txt file {0} cost time：{1}s, isLocal:{2}", path, UnityEngine.Time.realtimeSinceStartup - time, isLocal));
        }
    }
}
