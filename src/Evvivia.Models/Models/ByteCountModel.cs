/*
 * Total bytes received (In) and sent (Out) through the tunnel, from OpenVPN's BYTECOUNT message.
 */
namespace Evvivia.Models.Models;

public record ByteCountModel(long In, long Out);
