/*
 * Keeps the remembered model folder as plain text in a file under the user's local app data, and
 * returns it only while that folder still exists. Both methods swallow every error, so a failed
 * read or write just looks like nothing was saved.
 */
using System;
using System.IO;

namespace Designer.Modules.MachineLearning
{
    public static class MLPaths
    {
        internal static readonly string AppDataFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ML" );
        
        private static readonly string LastModelFolderFilePath = Path.Combine( AppDataFolder, "last_model_folder.txt" );

        /// <summary>
        /// This and TrainedModelSaveFolder use different roots (user app data versus the program
        /// folder), and neither folder is created here.
        /// </summary>
        public static string TrainedDataFolder => Path.Combine( AppDataFolder, "TrainedModels" );
        public static string TrainedModelSaveFolder => Path.Combine( AppContext.BaseDirectory, "TrainedModels" );

        /// <summary>
        /// 마지막으로 사용한 모델 폴더 경로를 반환합니다.
        /// 저장된 값이 없으면 실행 폴더의 Models 폴더를 반환하고, 그것도 없으면 빈 문자열 반환.
        /// </summary>
        public static string GetLastModelFolder()
        {
            try
            {
                if ( File.Exists( LastModelFolderFilePath ) )
                {
                    string saved = File.ReadAllText( LastModelFolderFilePath ).Trim();
                    // A saved path whose folder was since deleted falls through to the default, as
                    // does a read error.
                    if ( !string.IsNullOrEmpty( saved ) && Directory.Exists( saved ) )
                        return saved;
                }
            }
            catch { }

            string defaultModelsPath = Path.Combine( AppContext.BaseDirectory, "Models" );
            if ( Directory.Exists( defaultModelsPath ) )
                return defaultModelsPath;

            // Callers must handle the empty result.
            return string.Empty;
        }

        public static void SetLastModelFolder( string path )
        {
            try
            {
                // WriteAllText does not create missing directories.
                if ( !Directory.Exists( AppDataFolder ) )
                    Directory.CreateDirectory( AppDataFolder );
                // A null path is stored as empty, which later reads treat as nothing saved.
                File.WriteAllText( LastModelFolderFilePath, path ?? string.Empty );
            }
            catch { }
        }
    }
}
