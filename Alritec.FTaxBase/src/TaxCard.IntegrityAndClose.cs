/*
 * Checks the running program's assemblies against stored MD5 hashes and closes the tax card
 * device. VerifyAssemblyIntegrity hashes the entry assembly or takes a stored hash, asks
 * CollectCallerCertificates for the assemblies on the current call stack, and compares each one's
 * hash with the entry of the same name in knownCertificates. Every compared assembly feeds 16
 * random bytes into an accumulator that is finally combined into assemblyHash.
 * CollectCallerCertificates caches each hash by file name in certificateStore, so a file is hashed
 * at most once until that store is cleared. Reads and writes of assemblyHash are done under
 * syncLock. TaxCardClose ends an open session and always releases cardSession.
 */
namespace Alritec.FTaxBase
{
    using System;
    using System.Collections;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Security.Cryptography;
    using System.Threading;

    public partial class TaxCard
    {
        /// <summary>
        /// Does nothing unless resource flag 536 is set. Two paths follow. When the entry
        /// assembly's file name matches resource 19178, ignoring case, it is a first run and
        /// assemblyHash is computed fresh. Otherwise assemblyHash is overwritten from a stored
        /// certificate hash. Both paths then check the caller assemblies and XOR the 16-byte
        /// accumulator into assemblyHash. The second path logs and copies into assemblyHash without
        /// creating it, so it needs assemblyHash to have been set by an earlier call. If it is
        /// still null, BitConverter.ToString throws.
        /// </summary>
        private static void VerifyAssemblyIntegrity()
        {
            object lockTarget = null;
            if (AppResources.ResourceStrings.GetBool(536))
            {
                // The 16-byte key size matches the length of the MD5 digests that ComputeFileHash
                // produces.
                int num = 0x10;
                RandomNumberGenerator random2 = RandomNumberGenerator.Create();
                byte[] array = new byte[0x10];
                // The accumulator starts with every byte set to zero, so its final content depends
                // only on the random keys mixed in below.
                for (int i = 0; i < array.Length; i++)
                {
                    array[i] = 0;
                }
                // GetEntryAssembly can return null, for example when the process was not started
                // from a managed executable. The file name then stays empty and cannot match the
                // first-run name unless that resource is also empty.
                Assembly entryAssembly = Assembly.GetEntryAssembly();
                string str = "";
                if (entryAssembly != null)
                {
                    str = Path.GetFileName(entryAssembly.Location);
                }
                // The caller list is built before either branch. This also fills certificateStore,
                // which the non-first-run branch looks up by name.
                CertificateList callerCertificates = CollectCallerCertificates();
                if (AppResources.ResourceStrings.Get(19178).ToUpper().Equals(str.ToUpper()))
                {
                    AppLogger.TraceLog.Info(AppResources.ResourceStrings.Get(24184));
                    isFirstRun = true;
                    bool lockTaken = false;
                    try
                    {
                        // The lock object is kept in lockTarget so that the finally block releases
                        // exactly the object it entered, and only if Enter succeeded.
                        Monitor.Enter(lockTarget = syncLock, ref lockTaken);
                        assemblyHash = ComputeFileHash(entryAssembly);
                        AppLogger.TraceLog.Info(AppResources.ResourceStrings.Get(24314) + BitConverter.ToString(assemblyHash));
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            Monitor.Exit(lockTarget);
                        }
                    }
                    IEnumerator enumerator = callerCertificates.GetEnumerator();
                    try
                    {
                        // Each caller assembly gets a fresh random key. For a name found in
                        // knownCertificates, both hashes and the key go to XorBytes, and the hex
                        // strings are compared only to log a mismatch. Unknown names are logged as
                        // warnings. Either way the key is then mixed into the accumulator.
                        while (enumerator.MoveNext())
                        {
                            AssemblyRecord record = (AssemblyRecord)enumerator.Current;
                            AppLogger.TraceLog.Info(AppResources.ResourceStrings.Get(24366) + record.GetName() + AppResources.ResourceStrings.Get(24390) + knownCertificates.GetCount().ToString());
                            byte[] blockKey = new byte[num];
                            random2.GetBytes(blockKey);
                            AppLogger.TraceLog.Info(AppResources.ResourceStrings.Get(24420));
                            if (knownCertificates.Contains(record.GetName()))
                            {
                                XorBytes(record.GetHash(), knownCertificates.GetByName(record.GetName()).GetHash(), blockKey);
                                string str2 = BitConverter.ToString(record.GetHash());
                                string str3 = BitConverter.ToString(knownCertificates.GetByName(record.GetName()).GetHash());
                                if (str2 != str3)
                                {
                                    AppLogger.TraceLog.Warning((((((AppResources.ResourceStrings.Get(24434) + record.GetName()) + AppResources.ResourceStrings.Get(24452)) + str2) + AppResources.ResourceStrings.Get(24460)) + str3));
                                }
                            }
                            else
                            {
                                AppLogger.TraceLog.Warning(AppResources.ResourceStrings.Get(24476) + record.GetName());
                            }
                            XorBytes(array, blockKey, array);
                        }
                    }
                    finally
                    {
                        IDisposable disposable = enumerator as IDisposable;
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                    }
                    AppLogger.TraceLog.Info(AppResources.ResourceStrings.Get(24498));
                }
                else
                {
                    AppLogger.TraceLog.Info(AppResources.ResourceStrings.Get(24628));
                    isFirstRun = false;
                    AppLogger.TraceLog.Info(AppResources.ResourceStrings.Get(24760) + BitConverter.ToString(assemblyHash));
                    // On a repeat run the accumulator starts from random bytes instead of zeros.
                    random2.GetBytes(array);
                    AppLogger.TraceLog.Info(AppResources.ResourceStrings.Get(24784) + BitConverter.ToString(array));
                    // Prefers the certificate named by resource 24832. Its stored hash is copied
                    // into the existing assemblyHash buffer only if knownCertificates also holds
                    // the entry named by resource 19268.
                    if (certificateStore.Contains(AppResources.ResourceStrings.Get(24832)))
                    {
                        if (knownCertificates.Contains(AppResources.ResourceStrings.Get(19268)))
                        {
                            lock (lockTarget = syncLock)
                            {
                                // CopyTo writes into the existing buffer, so assemblyHash must be
                                // non-null and at least as long as the stored hash.
                                knownCertificates.GetByName(AppResources.ResourceStrings.Get(19268)).GetHash().CopyTo(assemblyHash, 0);
                                // Passes the first certificateStore record's hash as both inputs,
                                // with the accumulator as the third argument.
                                XorBytes(certificateStore.GetAt(0).GetHash(), certificateStore.GetAt(0).GetHash(), array);
                            }
                        }
                    }
                    else
                    {
                        // Without the preferred certificate, the first pending certificate that
                        // certificateStore also holds supplies the hash. flag records whether any
                        // matched, so the warning below is issued only when none did.
                        bool flag = false;
                        IEnumerator enumerator2 = pendingCertificates.GetEnumerator();
                        try
                        {
                            while (enumerator2.MoveNext())
                            {
                                AssemblyRecord pending = (AssemblyRecord)enumerator2.Current;
                                if (certificateStore.Contains(pending.GetName()))
                                {
                                    flag = true;
                                    lock (lockTarget = syncLock)
                                    {
                                        pending.GetHash().CopyTo(assemblyHash, 0);
                                        XorBytes(certificateStore.GetAt(0).GetHash(), certificateStore.GetAt(0).GetHash(), array);
                                    }
                                    break;
                                }
                            }
                        }
                        finally
                        {
                            IDisposable disposable2 = enumerator2 as IDisposable;
                            if (disposable2 != null)
                            {
                                disposable2.Dispose();
                            }
                        }
                        if (!flag)
                        {
                            // The warning names the last record in certificateStore.
                            AppLogger.TraceLog.Warning(AppResources.ResourceStrings.Get(24856) + certificateStore.GetAt(certificateStore.GetCount() - 1).GetName());
                        }
                    }
                    // Same per-caller comparison as in the first-run branch, each with its own
                    // random key mixed into the accumulator.
                    IEnumerator enumerator3 = callerCertificates.GetEnumerator();
                    try
                    {
                        while (enumerator3.MoveNext())
                        {
                            AssemblyRecord record = (AssemblyRecord)enumerator3.Current;
                            byte[] blockKey = new byte[num];
                            random2.GetBytes(blockKey);
                            if (knownCertificates.Contains(record.GetName()))
                            {
                                XorBytes(record.GetHash(), knownCertificates.GetByName(record.GetName()).GetHash(), blockKey);
                                string kernelHash = BitConverter.ToString(record.GetHash());
                                string storedHash = BitConverter.ToString(knownCertificates.GetByName(record.GetName()).GetHash());
                                if (kernelHash != storedHash)
                                {
                                    AppLogger.TraceLog.Warning((((((AppResources.ResourceStrings.Get(24434) + record.GetName()) + AppResources.ResourceStrings.Get(24452)) + kernelHash) + AppResources.ResourceStrings.Get(24460)) + storedHash));
                                }
                            }
                            else
                            {
                                AppLogger.TraceLog.Warning(AppResources.ResourceStrings.Get(24476) + record.GetName());
                            }
                            XorBytes(array, blockKey, array);
                        }
                    }
                    finally
                    {
                        IDisposable disposable3 = enumerator3 as IDisposable;
                        if (disposable3 != null)
                        {
                            disposable3.Dispose();
                        }
                    }
                    AppLogger.TraceLog.Info(AppResources.ResourceStrings.Get(24872));
                }
                // Final step for both branches. The accumulator is combined into assemblyHash
                // under syncLock, so the stored value depends on the random keys used above.
                lock (lockTarget = syncLock)
                {
                    XorBytes(assemblyHash, array, assemblyHash);
                }
            }
        }

        /// <summary>
        /// Walks the current call stack from the innermost frame outward and returns one record per
        /// counted frame, with file name, full assembly name, location and MD5 hash. It stops
        /// early, after adding a frame whose file name equals resource 24832 or is in
        /// pendingCertificates. It returns null, after clearing certificateStore, when a frame's
        /// location contains resource 25558 or its file name equals resource 25568. Any exception
        /// is logged and thrown again.
        /// </summary>
        private static CertificateList CollectCallerCertificates()
        {
            CertificateList methods = new CertificateList();
            StackTrace trace = new StackTrace();
            StackFrame[] frames = trace.GetFrames();
            try
            {
                var m_methodName = AppResources.ResourceStrings.Get(25004);
                var className = String.Empty;
                for (int i = 0; i < frames.Length; i++)
                {
                    className = frames[i].GetMethod().Name;
                    // Frames with no IL or native offset are skipped, as are frames whose method
                    // name occurs anywhere inside resource 25004. Contains matches substrings, so
                    // a short method name can be skipped by accident.
                    if ((-1 == frames[i].GetILOffset()) || (-1 == frames[i].GetNativeOffset()) || m_methodName.Contains(className))
                    {
                        continue;
                    }
                    Assembly executingAssembly = Assembly.GetAssembly(frames[i].GetMethod().DeclaringType);
                    // Skips frames whose declaring assembly is null or whose manifest module scope
                    // name equals resource 25074.
                    if (null == executingAssembly || executingAssembly.ManifestModule.ScopeName == AppResources.ResourceStrings.Get(25074))
                    {
                        continue;
                    }
                    String fileName = String.Empty;
                    String fileLocation = String.Empty;
                    // Both paths are built from the same environment variable plus two different
                    // suffixes. If the variable is unset, GetEnvironmentVariable returns null and
                    // the result is just the suffix.
                    String baseDir = Environment.GetEnvironmentVariable(AppResources.ResourceStrings.Get(25134)) + AppResources.ResourceStrings.Get(25158);
                    String baseX86Dir = Environment.GetEnvironmentVariable(AppResources.ResourceStrings.Get(25134)) + AppResources.ResourceStrings.Get(25380);
                    byte[] hash;
                    // An assembly with no location, such as one loaded from bytes, gets a file
                    // name built from its display name. That is the text before resource 8114 plus
                    // suffix 25546, and it is assumed to sit beside the executing assembly. If the
                    // separator is absent, IndexOf gives -1, Substring throws, and the catch below
                    // logs and rethrows.
                    if (String.IsNullOrEmpty(executingAssembly.Location))
                    {
                        fileName = executingAssembly.FullName.Substring(0, executingAssembly.FullName.IndexOf(AppResources.ResourceStrings.Get(8114))) + AppResources.ResourceStrings.Get(25546);
                        fileLocation = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), fileName);
                        if (fileLocation.IndexOf(AppResources.ResourceStrings.Get(25558)) > -1 || Path.GetFileName(fileLocation) == AppResources.ResourceStrings.Get(25568))
                        {
                            certificateStore.Clear();
                            return null;
                        }
                        // Skips two named files only when each exists at its base path and the
                        // frame's location is exactly that path, ignoring case.
                        if (((fileName.ToUpper().Equals(AppResources.ResourceStrings.Get(25602).ToUpper()) && File.Exists(baseDir)) && fileLocation.ToUpper().Equals(baseDir.ToUpper())) || ((fileName.ToUpper().Equals(AppResources.ResourceStrings.Get(25654).ToUpper()) && File.Exists(baseX86Dir)) && fileLocation.ToUpper().Equals(baseX86Dir.ToUpper())))
                        {
                            continue;
                        }
                        // The first sighting of a file name is hashed and cached in
                        // certificateStore. Later sightings reuse the cached location and copy its
                        // hash into a new 16-byte buffer, so the file is not read again.
                        if (!certificateStore.Contains(fileName))
                        {
                            // Memory-loaded assemblies are hashed through a temporary copy of the
                            // guessed path. If that fails, hash is null and a record with a null
                            // hash is still stored.
                            hash = ComputeCopiedFileHash(fileLocation);
                            certificateStore.Add(new AssemblyRecord(fileName, executingAssembly.FullName, fileLocation, hash));
                        }
                        else
                        {
                            hash = new byte[0x10];
                            fileLocation = certificateStore.GetByName(fileName).GetLocation();
                            certificateStore.GetByName(fileName).GetHash().CopyTo(hash, 0);
                        }
                    }
                    else
                    {
                        fileName = Path.GetFileName(executingAssembly.Location);
                        fileLocation = executingAssembly.Location;
                        if (fileLocation.IndexOf(AppResources.ResourceStrings.Get(25558)) > -1 || Path.GetFileName(fileLocation) == AppResources.ResourceStrings.Get(25568))
                        {
                            certificateStore.Clear();
                            return null;
                        }
                        if (((fileName.ToUpper().Equals(AppResources.ResourceStrings.Get(25602).ToUpper()) && File.Exists(baseDir)) && fileLocation.ToUpper().Equals(baseDir.ToUpper())) || ((fileName.ToUpper().Equals(AppResources.ResourceStrings.Get(25654).ToUpper()) && File.Exists(baseX86Dir)) && fileLocation.ToUpper().Equals(baseX86Dir.ToUpper())))
                        {
                            continue;
                        }
                        if (!certificateStore.Contains(fileName))
                        {
                            hash = ComputeFileHash(executingAssembly);
                            certificateStore.Add(new AssemblyRecord(fileName, executingAssembly.FullName, fileLocation, hash));
                        }
                        else
                        {
                            hash = new byte[0x10];
                            fileLocation = certificateStore.GetByName(fileName).GetLocation();
                            certificateStore.GetByName(fileName).GetHash().CopyTo(hash, 0);
                        }
                    }
                    // The record is added before the stop check, so the stopping frame is included
                    // in the returned list.
                    methods.Add(new AssemblyRecord(fileName, executingAssembly.FullName, fileLocation, hash));
                    AppLogger.TraceLog.Info(AppResources.ResourceStrings.Get(25678) + fileLocation + AppResources.ResourceStrings.Get(25694) + (hash == null ? "" : BitConverter.ToString(hash)) + AppResources.ResourceStrings.Get(25720) + className + AppResources.ResourceStrings.Get(25752) + executingAssembly.FullName);
                    if (AppResources.ResourceStrings.Get(24832).Equals(fileName) || pendingCertificates.Contains(fileName))
                    {
                        return methods;
                    }
                }
            }
            catch (Exception exception)
            {
                AppLogger.TraceLog.Warning(AppResources.ResourceStrings.Get(25780) + exception.Message);
                throw exception;
            }
            return methods;
        }

        /// <summary>
        /// Computes the MD5 of the assembly's manifest file by opening it through Assembly.GetFile
        /// with the file's own name. If that throws and the assembly has a location, it falls back
        /// to ComputeCopiedFileHash. The result is null when both attempts fail or when the
        /// assembly has no location.
        /// </summary>
        private static byte[] ComputeFileHash(Assembly asm)
        {
            byte[] hash = null;
            try
            {
                using (MD5CryptoServiceProvider provider = new MD5CryptoServiceProvider())
                {
                    FileStream inputStream = asm.GetFile(Path.GetFileName(asm.Location));
                    hash = provider.ComputeHash(inputStream);
                }
            }
            catch (Exception exception)
            {
                if (!string.IsNullOrEmpty(asm.Location))
                {
                    try
                    {
                        if (!string.IsNullOrEmpty(asm.Location))
                        {
                            hash = ComputeCopiedFileHash(asm.Location);
                        }
                    }
                    catch (Exception)
                    {
                        // This catch logs the message of the first failure, not the fallback's.
                        // The fallback itself catches its own errors and returns null.
                        AppLogger.TraceLog.Warning(AppResources.ResourceStrings.Get(25818) + exception.Message);
                    }
                }
                else
                {
                    AppLogger.TraceLog.Warning(AppResources.ResourceStrings.Get(25902) + exception.Message);
                }
            }
            return hash;
        }

        /// <summary>
        /// Copies the file to its own path plus suffix 25976, overwriting any earlier copy, then
        /// hashes the copy and deletes it. Hashing a copy avoids reading the original file
        /// directly. Any failure is written to the console and the log, and null is returned.
        /// </summary>
        private static byte[] ComputeCopiedFileHash(string asmLocation)
        {
            byte[] hash = null;
            try
            {
                using (MD5CryptoServiceProvider provider = new MD5CryptoServiceProvider())
                {
                    File.Copy(asmLocation, asmLocation + AppResources.ResourceStrings.Get(25976), true);
                    using (FileStream inputStream = new FileStream(asmLocation + AppResources.ResourceStrings.Get(25976), FileMode.Open))
                    {
                        hash = provider.ComputeHash(inputStream);
                    }
                    File.Delete(asmLocation + AppResources.ResourceStrings.Get(25976));
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
                AppLogger.TraceLog.Warning(AppResources.ResourceStrings.Get(25988) + exception.Message);
            }
            return hash;
        }

        /// <summary>
        /// Returns true after a normal close and false if an exception escapes. On the false path
        /// OpenPending and IsOpened keep their old values. cardSession is released in every case,
        /// even when nothing was open.
        /// </summary>
        public bool TaxCardClose()
        {
            bool flag;
            try
            {
                byte[] buffer;
                if (OpenPending)
                {
                    MessageShow.MsgWait(AppResources.ResourceStrings.Get(26054));
                    // Sends command 3 with no payload only while the driver state is not dsClose.
                    // The device's reply becomes LastErrorCode.
                    if (GetDriverState() != DrvState.dsClose)
                    {
                        buffer = BuildCommandPacket(3, 0, null);
                        LastErrorCode = ExecuteCardCommand(buffer, responseBuffer);
                    }
                    GetDeviceStatus();
                    cardNumber = "";
                    // The device itself is closed only when certificates are in use and not in
                    // training mode.
                    if (IsUseCert && !IsTrain)
                    {
                        try
                        {
                            if (IsOpened)
                            {
                                CloseDevice();
                                if (LastErrorCode != 0)
                                {
                                    PreviousErrorCode = LastErrorCode;
                                    // The saved code is turned into a new one by putting resource
                                    // 26082 in front of its decimal text and parsing the result.
                                    // If that text is not a valid Int32, for example with a
                                    // negative code, Convert.ToInt32 throws. From the catch below,
                                    // that exception reaches the outer handler and the method
                                    // returns false.
                                    LastErrorCode = Convert.ToInt32(AppResources.ResourceStrings.Get(26082) + LastErrorCode.ToString());
                                }
                            }
                        }
                        catch
                        {
                            // Applies the same code rewrite if CloseDevice throws, so an earlier
                            // nonzero code is still reported in the prefixed form.
                            if (LastErrorCode != 0)
                            {
                                PreviousErrorCode = LastErrorCode;
                                LastErrorCode = Convert.ToInt32(AppResources.ResourceStrings.Get(26082) + LastErrorCode.ToString());
                            }
                        }
                    }
                    MessageShow.MsgWait();
                }
                // The state flags are reset even when OpenPending was false, so a second close is
                // harmless and still returns true.
                OpenPending = false;
                IsOpened = false;
                flag = true;
            }
            catch (Exception exception)
            {
                AppLogger.TraceLog.Error(exception.ToString());
                flag = false;
            }
            finally
            {
                if (cardSession != null)
                {
                    cardSession.Release();
                }
            }
            return flag;
        }

        /// <summary>
        /// Delegates to the two-argument overload, passing null as the second argument.
        /// </summary>
        public bool TaxCardOpen(string server)
        {
            bool flag = TaxCardOpen(server, null);
            return flag;
        }
    }
}
