/*
 * Stores the single current PiPaPoGame as XML in isolated storage under one fixed file name.
 * Saving overwrites that file. Reading first renames the file to a temporary name and deserializes
 * it from there. It then renames the file back, or deletes it when the XML cannot be parsed. A
 * broken save is therefore dropped, and later reads return null instead of failing on it again.
 */
using System.IO;
using System.IO.IsolatedStorage;
using System.Xml;
using System.Xml.Serialization;
using PiPaPo.GameLogic;
using System;


namespace PiPaPo {
    public static class PersistentState {
        private const string FILENAME = "GameState.xml";

        public static void SaveToIsolatedStorage(PiPaPoGame game) {
            using (IsolatedStorageFile savegameStorage = IsolatedStorageFile.GetUserStoreForApplication()) {
                // FileMode.Create replaces any earlier save with the new content.
                using (IsolatedStorageFileStream stream = savegameStorage.OpenFile(FILENAME, FileMode.Create)) {

                    XmlWriterSettings settings = new XmlWriterSettings {
                        Indent = false
                    };
                    XmlWriter writer = XmlWriter.Create(stream, settings);
                    XmlSerializer serializer = new XmlSerializer(game.GetType());
                    serializer.Serialize(writer, game);
                }
            }
        }

        public static PiPaPoGame ReadFromIsolatedStorage() {
            PiPaPoGame game = null;
            bool corrupt = false;

            const string FILENAME_TMP = "GameState.xml.tmp";

            using (IsolatedStorageFile savegameStorage = IsolatedStorageFile.GetUserStoreForApplication()) {
                if (savegameStorage.FileExists(FILENAME)) {
                    // A temporary file left from an earlier read is removed first, so the move
                    // below does not find its target name taken.
                    if (savegameStorage.FileExists(FILENAME_TMP)) {
                        savegameStorage.DeleteFile(FILENAME_TMP);
                    }
                    savegameStorage.MoveFile(FILENAME, FILENAME_TMP);

                    using (IsolatedStorageFileStream stream = savegameStorage.OpenFile(FILENAME_TMP, FileMode.Open)) {
                        XmlSerializer serializer = new XmlSerializer(typeof(PiPaPoGame));
                        try {
                            game = serializer.Deserialize(stream) as PiPaPoGame;
                        } catch (Exception) {
                            corrupt = true;
                        }
                    }

                    // Deleting the corrupt file means the next read finds no file and returns
                    // null.
                    if (corrupt) {
                        savegameStorage.DeleteFile(FILENAME_TMP);
                    } else {
                        savegameStorage.MoveFile(FILENAME_TMP, FILENAME);
                    }
                }
            }

            // This is null when no save file exists or when the file could not be deserialized.
            return game;
        }
    }
}
