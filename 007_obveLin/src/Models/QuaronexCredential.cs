using System;
using CommunityToolkit.Mvvm.ComponentModel;

namespace obveLin.Models;

/// <summary>
/// A credential file in the credential store; Type is the provider prefix ("s3", "gs", "az").
/// </summary>
public partial class QuaronexCredential : ObservableObject
{
    [ObservableProperty] private string _filePath = "";
    [ObservableProperty] private string _type = "";
    public string FileName => System.IO.Path.GetFileName(FilePath);
}

/// <summary>
/// A bucket paired with a credential file.
/// </summary>
public partial class QuaronexPairing : ObservableObject
{
    [ObservableProperty] private string _billingType = "";
    [ObservableProperty] private string _bucketName = "";
    [ObservableProperty] private string _bucketPairFilePath = "";
    [ObservableProperty] private string _credentialFile = "";
    [ObservableProperty] private string _credentialFilePath = "";
    [ObservableProperty] private DateTime _createdTime;
}
