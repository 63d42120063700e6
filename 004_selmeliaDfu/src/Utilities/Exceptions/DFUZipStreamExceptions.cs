/*
 * Marker exceptions that DFUZipStream raises for a missing manifest, an invalid manifest, a
 * missing referenced file, or no matching firmware type.
 */
using System;

namespace selmelia.Dfu.Utilities.Exceptions {
    public class DFUZipStreamNoManifestException : Exception {
    }

    public class DFUZipStreamInvalidManifestException : Exception {
    }

    public class DFUZipStreamFileNotFoundException : Exception {
    }

    public class DFUZipStreamTypeNotFoundException : Exception {
    }
}
