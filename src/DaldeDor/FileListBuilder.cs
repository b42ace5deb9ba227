/*
 * Builds the file list that DownMgr compares against. It walks a base folder depth first and
 * records each file's lowercased relative name, md5 and size. It can also write a zipped copy of
 * each file into the output folder. The list is saved as JSON plus a zipped copy. When zipping,
 * sizes are those of the zips, so they match what the downloader transfers.
 */
using System;
using System.IO;
using LitJson;


namespace DaldeDor
{
    public class FileListBuilder
    {
        int idx = 0;
        string baseDir;
        string outDir;
        JsonFileList fileList = new JsonFileList();
        bool bZipFileOnProcess = false;
        string[] ignoreList = null;

        public FileListBuilder()
        {

        }

        /// <summary>
        /// Substring tests on the lowercased relative name. 'filelist.json', '.manifest', '.meta'
        /// and any nonempty ignore line match anywhere in the name, so an ignore line 'Temp/' skips
        /// 'temp/a.png'.
        /// </summary>
        bool FileInIgnoreList(string fileName)
        {
            if (fileName.Contains("filelist.json"))
            {
                return true;
            }

            //< 忽略Unity3d生成的manifest文件和meta文件
            if(fileName.Contains(".manifest"))
            {
                return true;
            }

            if(fileName.Contains(".meta"))
            {
                return true;
            }

            if (ignoreList != null)
            {
                foreach (string ignore in ignoreList)
                {
                    if (!string.IsNullOrEmpty(ignore) && fileName.Contains(ignore))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public int BuildFileList(string basePath, string outputDir, string outputFileName, bool bZipFiles, string ignoreListFile)
        {
            //< 读取忽略文件
            if(!string.IsNullOrEmpty(ignoreListFile) && File.Exists(ignoreListFile))
            {
                ignoreList = File.ReadAllLines(ignoreListFile);
                if(ignoreList != null)
                {
                    for(int i=0; i<ignoreList.Length;++i)
                    {
                        ignoreList[i] = ignoreList[i].ToLower();
                    }
                }
            }

            bZipFileOnProcess = bZipFiles;
            // Both folders are normalized to forward slashes with a trailing '/', so 'C:\out'
            // becomes 'C:/out/'.
            baseDir = basePath.Replace("\\", "/");
            if (baseDir.Substring(baseDir.Length - 1) != "/")
            {
                baseDir = baseDir + "/";
            }

            outDir = outputDir.Replace("\\", "/");
            if (outDir.Substring(outDir.Length - 1) != "/")
            {
                outDir = outDir + "/";
            }

            try
            {
                //< 处理目录下文件
                string[] strFiles = Directory.GetFiles(baseDir);
                foreach(string file in strFiles)
                {
                    ProcessFile(file);
                }

                //< 处理子目录
                string[] strDirs = Directory.GetDirectories(baseDir);
                foreach(string subDir in strDirs)
                {
                    ProcessDirectory(subDir);
                }


                //< 写入到文件                
                string json = JsonMapper.ToJson(fileList);
                string filePath = outDir + outputFileName;
                File.WriteAllText(filePath+".json", json);

                //< 压缩列表文件
                DownMgr.ZipCompressFile(filePath + ".json.zip", filePath+ ".json");

                Console.WriteLine("Done!");
                // Returns the number of files recorded, or -1 when a system exception interrupts
                // the build.
                return idx;
            }
            catch(SystemException ex)
            {
                Console.WriteLine("{0}\n{1}", ex.Message, ex.StackTrace);
            }
            return -1;
        }

        /// <summary>
        /// Files of a folder are listed before its subfolders, so list order follows a depth-first
        /// walk.
        /// </summary>
        private void ProcessDirectory(string subDir)
        {
            Console.WriteLine("ProcessDirectory {0}", subDir);
            //< 处理目录下文件
            string[] strFiles = Directory.GetFiles(subDir);
            foreach (string file in strFiles)
            {
                ProcessFile(file);
            }

            //< 处理子目录
            string[] strDirs = Directory.GetDirectories(subDir);
            foreach (string subSubDir in strDirs)
            {
                ProcessDirectory(subSubDir);
            }
        }

        private void ProcessFile(string filePath)
        {
            Console.WriteLine("ProcessFile {0}", filePath);

            //< 生成记录
            JsonFileInList item = new JsonFileInList();
            //< 名称
            string name = filePath.Substring(baseDir.Length).Replace('\\', '/');
            name = name.ToLower();

            bool ignore = FileInIgnoreList(name);
            if (ignore)
            {
                Console.WriteLine("Ignore {0}", name);
                return;
            }

            //< 校验码
            string md5 = Cryption.getFileMd5(filePath);
            Console.WriteLine("File {0}: {1}  MD5={2}", idx, name, md5);
            // idx counts only files that pass the ignore test.
            ++idx;

            //< 记录到json对象            
            item.name = name;
            item.md5 = md5;
            fileList.files.Add(item);

            //< 压缩                
            if (bZipFileOnProcess)
            {
                // Mirrors the relative layout under outDir and lowercases the whole path, so
                // 'res/UI/A.png' becomes 'out/ui/a.png.zip'.
                string zipedPath = filePath.Replace(baseDir, outDir) + ".zip";
                zipedPath = zipedPath.ToLower();
                Directory.CreateDirectory(Path.GetDirectoryName(zipedPath));
                DownMgr.ZipCompressFile(zipedPath, filePath);

                //< 记录大小
                FileInfo zippedFile = new FileInfo(zipedPath);
                // Convert.ToInt32 throws for sizes beyond the int range, which ends the build with
                // -1.
                item.size = Convert.ToInt32(zippedFile.Length);
            }
            else
            {
                //<记录大小
                FileInfo normalFile = new FileInfo(filePath);
                item.size = Convert.ToInt32(normalFile.Length);
            }           
        }
    }
}
