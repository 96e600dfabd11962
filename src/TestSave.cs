/*
 * Tests a hand-written binary save format. Start fills SaveData, writes it to DataFile.dat,
 * changes every value and reads the file back, logging the highscore name each time, so the last
 * log shows the first name again. Save writes the float, the string, and a flag followed by the
 * name when a highscore exists. Load reads the same fields in the same order into a new object,
 * and it replaces data only after every read has succeeded.
 */
using UnityEngine;
using System.IO;

public class TestSave : MonoBehaviour {
	
	private SaveData data;

    // Use this for initialization
    void Start()
	{
        data = new SaveData();

        data.myFloat = 1.0f;
        data.myString = "données sauvegardées";
        data.highscore = new Highscore();
        data.highscore.name = "Jordan";
        Debug.Log(data.highscore.name);

        Save();

        data.myFloat = 2.0f;
        data.myString = "nouvelles données";
        data.highscore.name = "Casey";
        Debug.Log(data.highscore.name);

        Load();

        Debug.Log(data.highscore.name);
	}
	
    void Save()
    {
        // FileMode.Create overwrites any earlier file. The path is relative to the process's
        // working directory.
        FileStream file = new FileStream("DataFile.dat", FileMode.Create);    // The FileStream creates the files

        BinaryWriter writer = new BinaryWriter(file);
        try
        {
            writer.Write(data.myFloat);
            WriteString(writer, data.myString);
            // A boolean comes before the highscore so Load knows whether a name follows. A null
            // highscore writes only false.
            writer.Write(data.highscore != null);
            if (data.highscore != null)
                WriteString(writer, data.highscore.name);
            writer.Flush();
        }

        catch (IOException e)
        {
            System.Console.WriteLine("Failed to serialize. Reason: " + e.Message);
            // The exception is logged and rethrown, and the finally block still closes the file.
            throw;
        }

        finally
        {
            file.Close();
        }
    }

    void Load()
    {
        // FileMode.Open throws when the file is missing, and this happens before the try block
        // starts.
        FileStream file = new FileStream("DataFile.dat", FileMode.Open);

        try
        {
            BinaryReader reader = new BinaryReader(file);
            SaveData loaded = new SaveData();
            loaded.myFloat = reader.ReadSingle();
            loaded.myString = ReadString(reader);
            if (reader.ReadBoolean())
            {
                loaded.highscore = new Highscore();
                loaded.highscore.name = ReadString(reader);
            }
            // Assigning data last means a read that throws leaves the earlier data in place.
            data = loaded;
        }

        catch (IOException e)
        {
            System.Console.WriteLine("Failed to deserialize. Reason: " + e.Message);
            throw;
        }

        finally
        {
            file.Close();
        }
    }

    /// <summary>
    /// Each string gets a presence flag first because BinaryWriter.Write(string) does not accept
    /// null. ReadString reads the same layout back.
    /// </summary>
    static void WriteString(BinaryWriter writer_, string value_)
    {
        writer_.Write(value_ != null);
        if (value_ != null)
            writer_.Write(value_);
    }

    static string ReadString(BinaryReader reader_)
    {
        return reader_.ReadBoolean() ? reader_.ReadString() : null;
    }
}
