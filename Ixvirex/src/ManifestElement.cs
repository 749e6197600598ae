/*
 * Serializable manifest entry for one file: name, type, CRC, four-element hash, update time,
 * dependencies.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ManifestElement
{
    public string FileName;

    public string Type;

    public uint Crc;

    public uint[] Hash = new uint[4];

    public string LastUpdateTime;

    public List<string> Dependencies = new List<string>();

}
