/*
 * One line read from the OpenVPN management socket. A ">BYTECOUNT:in,out" line carries the tunnel's
 * byte counts; every other line is kept only for logging.
 */
using System;
using Evvivia.Models.Models;

namespace Evvivia.Models;

public class ManagementMessageModel
{
    private const string ByteCountPrefix = ">BYTECOUNT:";

    private readonly string _line;

    public ManagementMessageModel(string line)
    {
        _line = line;
    }

    public bool IsByteCount => _line.StartsWith(ByteCountPrefix, StringComparison.Ordinal);

    public ByteCountModel Bandwidth()
    {
        var counts = _line.Substring(ByteCountPrefix.Length).Split(',');
        return new ByteCountModel(long.Parse(counts[0]), long.Parse(counts[1]));
    }

    public override string ToString() => _line;
}
