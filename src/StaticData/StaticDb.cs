/*
 * The static game data: one dictionary per table, keyed by the record's id, read once from
 * Data/static.json beside the program. A table in the file is a list of objects whose names are
 * the record's columns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using StaticData;

public class StaticDb
{
    static StaticDb s_instance;

    /// <summary>
    /// Each dictionary field's name must equal a table name in the file, because Load finds the
    /// dictionary by that name through reflection. The key is the record's id.
    /// </summary>
    public Dictionary<long, vehicle> vehicle = new Dictionary<long, vehicle>();
    public Dictionary<long, levelup> levelup = new Dictionary<long, levelup>();
    public Dictionary<long, text> text = new Dictionary<long, text>();
    public Dictionary<long, vehicle_group> vehicle_group = new Dictionary<long, vehicle_group>();
    public Dictionary<long, set_type> set_type = new Dictionary<long, set_type>();
    public Dictionary<long, vehicle_upgrades> vehicle_upgrades = new Dictionary<long, vehicle_upgrades>();
    public Dictionary<long, gift> gift = new Dictionary<long, gift>();

    public static StaticDb Instance
    {
        get
        {
            // Loaded on first access. If loading throws, s_instance stays null and the next access
            // tries again.
            if (s_instance == null)
                s_instance = Load(Path.Combine(AppContext.BaseDirectory, "Data", "static.json"));
            return s_instance;
        }
    }

    /// <summary>A fresh vehicle record with no column set.</summary>
    public static vehicle InstantiateVehicleRecord
    {
        // Returns a new, unconnected record on every read.
        get { return new vehicle(); }
    }

    public static StaticDb Load(string path)
    {
        var db = new StaticDb();
        using (var doc = JsonDocument.Parse(File.ReadAllText(path)))
        {
            foreach (var table in doc.RootElement.EnumerateObject())
            {
                // Each top-level name in the JSON object picks a field. A name with no matching
                // public field stops the whole load.
                var dictField = typeof(StaticDb).GetField(table.Name);
                if (dictField == null)
                    throw new InvalidDataException("Unknown table " + table.Name);
                var dict = (System.Collections.IDictionary)dictField.GetValue(db);
                // The record type is the dictionary's value type, for example vehicle_upgrades for
                // the vehicle_upgrades table.
                var recordType = dictField.FieldType.GetGenericArguments()[1];
                foreach (var row in table.Value.EnumerateArray())
                {
                    var record = Activator.CreateInstance(recordType);
                    foreach (var column in row.EnumerateObject())
                    {
                        var field = recordType.GetField(column.Name);
                        if (field == null)
                            throw new InvalidDataException("Unknown column " + table.Name + "." + column.Name);
                        var valueType = field.FieldType.GetGenericArguments()[0];
                        // Columns of type Field<int> are read as JSON numbers and all others as
                        // strings. For example, "level": 3 sets level.Value to 3, while a string
                        // in an int column throws.
                        object value = valueType == typeof(int) ? (object)column.Value.GetInt32() : column.Value.GetString();
                        field.FieldType.GetProperty("Value").SetValue(field.GetValue(record), value);
                    }
                    // The key is the record's id column. A row without an id gets 0, and a
                    // repeated key makes Dictionary.Add throw, which ends the load.
                    long id = (int)recordType.GetField("id").FieldType.GetProperty("Value").GetValue(recordType.GetField("id").GetValue(record));
                    dict.Add(id, record);
                }
            }
        }
        return db;
    }
}
