/*
 * Disposable scope exposing the path of the temporary directory it represents.
 */
using System;

namespace Talbevia.Reports.Core.Filesystem
{
public interface ITemporaryDirectoryScope : IDisposable
{
string DirectoryPath { get; }
}
}
