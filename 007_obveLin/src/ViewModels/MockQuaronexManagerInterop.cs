/*
 * Implements the credential and pairing interop interface in memory for tests. All pairings and
 * credentials go into a single CredentialsListing, which ReadCredentialsAndPairings returns as-is,
 * so what a test adds through the pair or import methods is what it reads back. License installs
 * and re-read calls are only recorded or counted, and several operations throw
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using obveLin.Models;
using obveLin.Services;
using obveLin.Util;
using CommunityToolkit.Mvvm.ComponentModel;

namespace obveLin.ViewModels;

public class MockQuaronexManagerInterop: ObservableObject, IQuaronexManagerInterop
{
    public int PurgeCredentialFile(string credFileName)
    {
        throw new NotSupportedException();
    }

    public int ImportCredentialFile(string filePath, out List<string> newlyPairedBuckets, out QuaronexCredential newCredentials)
    {
        var cred = new QuaronexCredential { FilePath = filePath };
        // Takes the two characters just before the last one. For example, a path ending "file.abc"
        // gives "ab". Paths shorter than three characters throw.
        cred.Type = filePath[(filePath.Length-3)..(filePath.Length-1)];
        newCredentials = cred;
        CredentialsListing.Credentials.Add(newCredentials);
        newlyPairedBuckets = [];
        return 0;
    }

    public string CredsLocation { get; set; } = 
        Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), 
        "miraVio-unittest", "credentials");
    public License InstalledLicense { get; set; } = new License();
    public CredentialsListing CredentialsListing { get; } = new CredentialsListing();
    public List<string> InstallNewLicenseCalls { get; } = [];
    public Exception? InstallNewLicenseError { get; set; }

    /// <summary>
    /// The key is recorded before the configured error is thrown, so failed attempts still appear
    /// in InstallNewLicenseCalls.
    /// </summary>
    public void InstallNewLicense(string newLicenseKey)
    {
        InstallNewLicenseCalls.Add(newLicenseKey);
        if (InstallNewLicenseError != null)
        {
            throw InstallNewLicenseError;
        }
    }

    public void RemoveLicense()
    {
        throw new NotSupportedException();
    }

    public int PairBucket(string uri, string secondParam)
    {
        CredentialsListing.Credentials.Add(new QuaronexCredential
        {
            FilePath = secondParam,
            Type = uri[0..2]
        });
        CredentialsListing.Pairings.Add(new QuaronexPairing()
        {
            BillingType = "billingTypeExample",
            BucketName = uri,
            BucketPairFilePath = Path.Combine(CredsLocation, "bindpoint", uri[0..2], "bucketstore", CloudPathUtil.BucketNameFromUri(uri)),
            CredentialFile = secondParam,
            CreatedTime = DateTime.Now,
            CredentialFilePath = Path.Combine(CredsLocation, "bindpoint", uri[0..2], "credstore", secondParam)
        });
        return 0;
    }

    public int UnpairBucket(string uri, string credFile = "")
    {
        // The bucket name is matched case-insensitively and the credential file ordinally, and an
        // empty credFile matches any pairing. First throws when nothing matches.
        var pairingToBeRemoved = CredentialsListing.Pairings.First(p =>
            p.BucketName.Equals(uri, StringComparison.OrdinalIgnoreCase) &&
            (string.IsNullOrEmpty(credFile) || p.CredentialFile.Equals(credFile, StringComparison.Ordinal)));
        CredentialsListing.Pairings.Remove(pairingToBeRemoved);
        return 0;
    }

    public int PairS3Bucket(string bucketName, string selectedCredentialFile)
    {
        return PairBucket("s3://" + bucketName, selectedCredentialFile);
    }

    /// <summary>
    /// Public buckets pair under the literal credential name "public".
    /// </summary>
    public int PairPublicS3Bucket(string bucketName)
    {
        return PairBucket(uri: "s3://" + bucketName, secondParam: "public");
    }

    public int PairPublicAzureBucket(string accountName, string bucketName)
    {
        return PairBucket(uri: "az://" + accountName + '/' + bucketName, secondParam: "public");
    }

    public int PairAzureBucketWithSas(string accountName, string bucketName, string sharedAccessSignature)
    {
        // The SAS string is stored as if it were the credential file name.
        return PairBucket(uri: "az://" + accountName + '/' + bucketName, sharedAccessSignature);
    }

    public int PairAzureBucket(string accountName, string bucketName, string selectedCredentialFile)
    {
        return PairBucket(uri: "az://" + accountName + '/' + bucketName, selectedCredentialFile);
    }

    public int PairPublicGoogleBucket(string bucketName)
    {
        return PairBucket(uri: "gs://" + bucketName, secondParam: "public");
    }

    public int PairGoogleBucket(string bucketName, string selectedCredentialFile)
    {
        return PairBucket(uri: "gs://" + bucketName, selectedCredentialFile);
    }

    /// <summary>
    /// Counts calls so tests can assert that a reload happened. No state is actually re-read.
    /// </summary>
    public int ReReadLicenseCallCount { get; private set; }
    public void ReReadInstalledLicense()
    {
        ReReadLicenseCallCount++;
    }

    public int ReReadCredentialsCallCount { get; private set; }
    public void ReReadCredentialsAndPairings()
    {
        ReReadCredentialsCallCount++;
    }

    public void SetPosixAsBucketTag(string bucketUri, PosixModeSetting posixMode)
    {
        throw new NotSupportedException();
    }

    public void SetPosixInBucketStore(QuaronexPairing pairing, PosixModeSetting posixSetting)
    {
        throw new NotSupportedException();
    }

    public CredentialsListing ReadCredentialsAndPairings()
    {
        return CredentialsListing;
    }
}
