/*
 * Supplies a fixed set of string keys, one per public static field, where each field holds exactly
 * its own identifier as produced by nameof at compile time. Callers read a field such as
 * ResourceKeys.Cancel instead of typing the literal "Cancel", so a mistyped key becomes a compile
 * error rather than a silent miss. The class holds no logic and no state beyond these fields. No
 * field depends on another, so the order of declaration has no effect on any value. The using
 * directive lets the fields use the type name String.
 */
using System;

namespace Simplex.Common.Strings
{
    /// <summary>
    /// Being static, the class can't be instantiated or inherited, and its fields are set by the
    /// type initializer when any of them is first read.
    /// </summary>
    public static class ResourceKeys
    {
        //Global
        public static String Simplex = nameof(Simplex); 
        /// <summary>
        /// nameof yields only the simple member name, never a qualified one, so About holds "About"
        /// and not "ResourceKeys.About". Every field below follows the same rule.
        /// </summary>
        public static String About = nameof(About);
        /// <summary>
        /// Because a field's value is its own name, renaming a field also changes the string it
        /// carries, and any text stored under the former key would no longer be found through it.
        /// </summary>
        public static String Cancel = nameof(Cancel);
        public static String Delete = nameof(Delete);
        public static String Edit = nameof(Edit);
        public static String Error = nameof(Error);
        public static String Menu = nameof(Menu);
        public static String Name = nameof(Name);
        /// <summary>
        /// The value keeps the identifier's exact casing, so Ok is "Ok" while CalOK further down is
        /// "CalOK". A case-sensitive lookup has to match that spelling.
        /// </summary>
        public static String Ok = nameof(Ok);
        public static String Save = nameof(Save);
        /// <summary>
        /// Save and Saved are separate keys with the separate values "Save" and "Saved", since each
        /// value comes from a distinct identifier.
        /// </summary>
        public static String Saved = nameof(Saved);
        public static String Send = nameof(Send);
        public static String Settings = nameof(Settings);
        public static String Success = nameof(Success);

        //Licenses
        public static String Licenses = nameof(Licenses);
        /// <summary>
        /// C# forbids two members with the same name in one class, and each value equals its member
        /// name, so all keys in this class are distinct. Adding a field with an existing name fails
        /// to compile instead of producing a duplicate key.
        /// </summary>
        public static String License = nameof(License);

        //Main
        public static String Main = nameof(Main);
        /// <summary>
        /// The fields are static and not const, so they are read at run time rather than inlined.
        /// They can't be used where a constant expression is required, such as a switch case label
        /// or an attribute argument.
        /// </summary>
        public static String Version = nameof(Version);
        public static String WebAddress = nameof(WebAddress);
        public static String LocalDatabase = nameof(LocalDatabase);
        public static String UnknownDatabase = nameof(UnknownDatabase);
        public static String UpdateData = nameof(UpdateData);
        public static String NotLoggedIn = nameof(NotLoggedIn);
        public static String AddSensorPicture = nameof(AddSensorPicture);
        public static String DeleteSensorPicture = nameof(DeleteSensorPicture);
        public static String SelectSensorPicture = nameof(SelectSensorPicture);

        //Login
        public static String User = nameof(User);
        public static String Email = nameof(Email);
        public static String LoginWith = nameof(LoginWith);
        public static String Password = nameof(Password);
        public static String Login = nameof(Login);
        public static String LoginFailed = nameof(LoginFailed);
        public static String Logout = nameof(Logout);
        public static String Account = nameof(Account);

        //Settings
        public static String Client = nameof(Client);
        public static String Server = nameof(Server);
        public static String ApiNotSupported = nameof(ApiNotSupported);
        public static String Languages = nameof(Languages);

        //LicenseInfo
        public static String LicenseInfoIntro = nameof(LicenseInfoIntro);

        //Message box
        public static String Yes = nameof(Yes);
        public static String No = nameof(No);
		public static String Confirmation = nameof(Confirmation);
        public static String Warning = nameof(Warning);

        //"About" message box
        public static String AboutText = nameof(AboutText);

        /// <summary>
        /// SensorInformation and Parameters sit outside any group comment but work the same way,
        /// since the group comments only organize the source and have no effect on values.
        /// </summary>
        public static String SensorInformation = nameof(SensorInformation);
        public static String Parameters = nameof(Parameters);
        //SensorInfoParameters
        public static String ZalveroMeasurementSystem = nameof(ZalveroMeasurementSystem);
        public static String Measurement = nameof(Measurement);
        /// <summary>
        /// Abbreviated names are used as they stand: MeasureRangeEl holds exactly "MeasureRangeEl",
        /// and nothing here expands or translates it.
        /// </summary>
        public static String MeasureRangeEl = nameof(MeasureRangeEl);
        public static String SensorSupplyVoltage = nameof(SensorSupplyVoltage);
        public static String Coupling = nameof(Coupling);
        public static String BridgeType = nameof(BridgeType);
        public static String BridgeSupplyVoltage = nameof(BridgeSupplyVoltage);
        public static String KFactor = nameof(KFactor);
        public static String TestingCommonInfo = nameof(TestingCommonInfo);
        public static String ElasticModulus = nameof(ElasticModulus);
        public static String PoissonRatio = nameof(PoissonRatio);
        public static String BridgeCompletionResistor = nameof(BridgeCompletionResistor);
        //SensorInfoParametersENC
        public static String ENCMaxRange = nameof(ENCMaxRange);
        /// <summary>
        /// Prefixes such as ENC are part of the identifier and therefore part of the value, so
        /// ENCNoOfPulses is "ENCNoOfPulses" rather than "NoOfPulses".
        /// </summary>
        public static String ENCNoOfPulses = nameof(ENCNoOfPulses);
        public static String ENCSignalType = nameof(ENCSignalType);
        public static String ENCMode = nameof(ENCMode);
        public static String ENCStartEdge = nameof(ENCStartEdge);
        public static String ENCThreshold = nameof(ENCThreshold);
        /// <summary>
        /// The value is copied character for character from the identifier, so ENCHystheresis is
        /// "ENCHystheresis", and any lookup must use that exact spelling.
        /// </summary>
        public static String ENCHystheresis = nameof(ENCHystheresis);

        //SensorInfoMeasureValues
        public static String Linearization = nameof(Linearization);

        /// <summary>
        /// ShuntResistance here and ShuntResistanceOhm below are distinct keys, because the suffix
        /// is part of the identifier and so of the string.
        /// </summary>
        public static String ShuntResistance = nameof(ShuntResistance);
        public static String LoadingMessage = nameof(LoadingMessage);
        public static String SearchPlaceholder = nameof(SearchPlaceholder);
        public static String SelectedTagCanBeRemovedMessage = nameof(SelectedTagCanBeRemovedMessage);
        public static String SelectedTagTedsCanBeRemovedMessage = nameof(SelectedTagTedsCanBeRemovedMessage);
        public static String PressButtonToRemoveTagMessage = nameof(PressButtonToRemoveTagMessage);
        public static String PressButtonToRemoveTagTedsMessage = nameof(PressButtonToRemoveTagTedsMessage);
        
        public static String RemoveTagText = nameof(RemoveTagText);
        public static String RemoveTagTedsText = nameof(RemoveTagTedsText);
        public static String SearchByText = nameof(SearchByText);
        public static String SelectRfidForSearchText = nameof(SelectRfidForSearchText);
        public static String SelectQrCodeForSearchText = nameof(SelectQrCodeForSearchText);
        public static String NoMatchingSensorFoundMessage = nameof(NoMatchingSensorFoundMessage);
        public static String PressButtonToAddTagMessage = nameof(PressButtonToAddTagMessage);
        public static String AddTagText = nameof(AddTagText);
        public static String ToText = nameof(ToText);
        /// <summary>
        /// DaysText, MonthsText and YearsText are three independent keys, and nothing in this class
        /// joins them with a number or chooses among them.
        /// </summary>
        public static String DaysText = nameof(DaysText);
        public static String MonthsText = nameof(MonthsText);
        public static String YearsText = nameof(YearsText);
        public static String CompanyInformation = nameof(CompanyInformation);
        public static String CompanyInformationUrl = nameof(CompanyInformationUrl);
        public static String CompatibleModules = nameof(CompatibleModules);
        public static String Obsolete = nameof(Obsolete);

        public static String SignalType = nameof(SignalType);
        public static String SignalName = nameof(SignalName);
        public static String SensorType = nameof(SensorType);
        public static String SamplingRate = nameof(SamplingRate);
        public static String FilterType = nameof(FilterType);
        public static String FilterFRQUpper = nameof(FilterFRQUpper);
        public static String FilterFRQLower = nameof(FilterFRQLower);
        public static String SampleTime = nameof(SampleTime);
        public static String FilterCharacteristic = nameof(FilterCharacteristic);
        public static String FilterOrder = nameof(FilterOrder);
        public static String ChannelName = nameof(ChannelName);
        /// <summary>
        /// Roman numeral suffixes are plain identifier characters, giving the three separate values
        /// "TestObjectCommentI", "TestObjectCommentII" and "TestObjectCommentIII".
        /// </summary>
        public static String TestObjectCommentI = nameof(TestObjectCommentI);
        public static String TestObjectCommentII = nameof(TestObjectCommentII);
        public static String TestObjectCommentIII = nameof(TestObjectCommentIII);
        public static String Picture = nameof(Picture);
        public static String SensorSupplier = nameof(SensorSupplier);
        public static String SensorName = nameof(SensorName);
        public static String SensorOrderNo = nameof(SensorOrderNo);
        public static String SensorSerialNo = nameof(SensorSerialNo);
        public static String SensorLastCalibration = nameof(SensorLastCalibration);
        public static String SensorCalInterval = nameof(SensorCalInterval);
        public static String SensorCalTimeRemain = nameof(SensorCalTimeRemain);
        public static String SensorRangeUpperUnit = nameof(SensorRangeUpperUnit);
        public static String SensorRangeLowerUnit = nameof(SensorRangeLowerUnit);
        public static String TagTEDS = nameof(TagTEDS);
        public static String ZalveroSimplexTags = nameof(ZalveroSimplexTags);
        public static String TagRFIDBarCodeI = nameof(TagRFIDBarCodeI);
        public static String TagRFIDBarCodeII = nameof(TagRFIDBarCodeII);
        public static String TagRFIDBarCodeIII = nameof(TagRFIDBarCodeIII);
        public static String TagsQuantity = nameof(TagsQuantity);
        public static String ZalveroId = nameof(ZalveroId);
        public static String SensorPreviewPicture = nameof(SensorPreviewPicture);

        //SensorInfoMeasureValues
        public static String Sensitivity = nameof(Sensitivity);
        public static String SensorCharacteristic = nameof(SensorCharacteristic);
        public static String CalOK = nameof(CalOK);
        public static String Offset = nameof(Offset);
        public static String Isolation = nameof(Isolation);
        public static String SignalUnit = nameof(SignalUnit);
        public static String SecondaryUnit = nameof(SecondaryUnit);

        //SensorInfoMeasureValues
        public static String MeasurementRangeInput = nameof(MeasurementRangeInput);
        /// <summary>
        /// The SensorInfoMeasureValues group comment appears several times. The keys under each
        /// occurrence are still unique, because uniqueness comes from the field names and not from
        /// the grouping.
        /// </summary>
        public static String MeasurementRangeUnit = nameof(MeasurementRangeUnit);

        //SensorInfoMeasureValues
        public static String ShuntResistanceOhm = nameof(ShuntResistanceOhm);
        public static String CalFactor = nameof(CalFactor);
        public static String MeasureRange = nameof(MeasureRange);

        /// <summary>
        /// The Message suffix on many of the following keys is part of the string, so NfcOkMessage
        /// holds "NfcOkMessage" and not "NfcOk".
        /// </summary>
        public static String NfcNotSupportedMessage = nameof(NfcNotSupportedMessage);
        public static String NfcDisabledMessage = nameof(NfcDisabledMessage);
        public static String NfcOkMessage = nameof(NfcOkMessage);
        public static String SaveAndConnectMessage = nameof(SaveAndConnectMessage);
        public static String WantDeletePictureMessage = nameof(WantDeletePictureMessage);
        public static String CheckingNetworkMessage = nameof(CheckingNetworkMessage);
        public static String FailedToLogInToTheServer = nameof(FailedToLogInToTheServer);
        public static String IsUriValidationMessage = nameof(IsUriValidationMessage);
        public static String UnknownError = nameof(UnknownError);
        public static String ErrorConnectionMessage = nameof(ErrorConnectionMessage);
        public static String CanNotLoadDataFirstTimeMessage = nameof(CanNotLoadDataFirstTimeMessage);
        public static String CanNotLoadDataFromGivenAddressMessage = nameof(CanNotLoadDataFromGivenAddressMessage);
        public static String UserNotAuthorizedOrDoesNotHaveRights = nameof(UserNotAuthorizedOrDoesNotHaveRights);
        public static String CanNotUpdateDataMessage = nameof(CanNotUpdateDataMessage);
        public static String NoConnectionMessage = nameof(NoConnectionMessage);
        public static String PushOnceMoreToCloseTheApp = nameof(PushOnceMoreToCloseTheApp);
        public static String TagAlreadyExistsMessage = nameof(TagAlreadyExistsMessage);
        public static String WrongTagMessage = nameof(WrongTagMessage);
        public static String CalibrationOverdueMessage = nameof(CalibrationOverdueMessage);
        public static String NoCalibrationDataMessage = nameof(NoCalibrationDataMessage);
        public static String WrongSensorIdMessage = nameof(WrongSensorIdMessage);
        public static String CantLoadSensorImageMessage = nameof(CantLoadSensorImageMessage);
        public static String CantUpdateSensorImageMessage = nameof(CantUpdateSensorImageMessage);
        public static String CantDeleteSensorImageMessage = nameof(CantDeleteSensorImageMessage);
        public static String NoPermissionToSelectPictureMessage = nameof(NoPermissionToSelectPictureMessage);
        /// <summary>
        /// SignalNameNotUnique is the last field. A new key follows the same pattern: a public
        /// static String initialized with nameof of its own name.
        /// </summary>
        public static String SignalNameNotUnique = nameof(SignalNameNotUnique);
    }
}
