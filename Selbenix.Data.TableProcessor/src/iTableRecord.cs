/*
 * Requires implementers to expose a read-only TableName string.
 */
using System;

namespace Selbenix.Data.TableProcessor
{
public interface iTableRecord
{
    String TableName { get; }
}
}
