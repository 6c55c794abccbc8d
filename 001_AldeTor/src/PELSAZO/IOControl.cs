/*
 * Declares static P/Invoke bindings into the native hmapiIOControl.dll for digital inputs and
 * outputs, COM port voltage and mode, CAN bus commands, flash words, port terminators, and
 * low-level EC, SMI and CMOS access. Every entry point uses the cdecl convention and returns a
 * uint status, except Uninitialize, which returns nothing. Values read back come through ref
 * parameters rather than the return value. The class holds no state of its own, and the library
 * has separate setup and teardown pairs for the device and for CAN bus I/O.
 */
using System.Runtime.InteropServices;

namespace PELSAZO
{
    public class IOControl
    {
        private const string SDKPATH = "";

        /// <summary>
        /// The members take default values: Voltage_0V is 0, Voltage_5V is 1 and Voltage_12V is 2.
        /// They reach the native side as these ints.
        /// </summary>
        public enum EVoltageType : int
        {
            Voltage_0V, Voltage_5V, Voltage_12V
        }

        /// <summary>
        /// Numbered in order from RS232 = 0 to RS485_T = 4, and passed to the native side as ints.
        /// </summary>
        public enum ESerialPortType : int
        {
            RS232, RS422, RS485, RS422_T, RS485_T
        }

        public enum ECANBusProtocolType : int
        {
            /// <summary>
            /// The member's value is the bit rate itself, so InitializeCANBusIO receives the int
            /// 250000.
            /// </summary>
            SAE_J1939_CAN_29bitID_250Kbaud = 250000
        }

        [DllImport("hmapiIOControl.dll", EntryPoint = "IOCtrl_Initialize", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint Initialize();

        [DllImport("hmapiIOControl.dll", EntryPoint = "IOCtrl_Uninitialize", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Uninitialize();

        /// <summary>
        /// The current output state is written into the ref ulong, and the uint return carries only
        /// the call status.
        /// </summary>
        [DllImport("hmapiIOControl.dll", EntryPoint = "IOCtrl_ReadDigitalOutput", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint ReadDigitalOutput(ref ulong ulongData);

        /// <summary>
        /// Takes the whole 64-bit value in one call and has no per-output mask parameter.
        /// </summary>
        [DllImport("hmapiIOControl.dll", EntryPoint = "IOCtrl_WriteDigitalOutput", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint WriteDigitalOutput(ulong ulongData);

        [DllImport("hmapiIOControl.dll", EntryPoint = "IOCtrl_ReadDigitalInput", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint ReadDigitalInput(ref ulong ulongData);

        [DllImport("hmapiIOControl.dll", EntryPoint = "IOCtrl_SetCOM1Voltage", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint SetCOM1Voltage(EVoltageType enumType);

        /// <summary>
        /// The native side writes the enum's int value into the ref argument.
        /// </summary>
        [DllImport("hmapiIOControl.dll", EntryPoint = "IOCtrl_GetCOM1Voltage", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GetCOM1Voltage(ref EVoltageType enumType);

        [DllImport("hmapiIOControl.dll", EntryPoint = "IOCtrl_SetCOM2SerialPort", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint SetCOM2SerialPort(ESerialPortType enumType);

        [DllImport("hmapiIOControl.dll", EntryPoint = "IOCtrl_GetCOM2SerialPort", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GetCOM2SerialPort(ref ESerialPortType enumType);

        [DllImport("hmapiIOControl.dll", EntryPoint = "IOCtrl_ResetEmergencyButton", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint ResetEmergencyButton();

        [DllImport("hmapiIOControl.dll", EntryPoint = "IOCtrl_InitializeCANBusIO", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint InitializeCANBusIO(ECANBusProtocolType enumType);

        [DllImport("hmapiIOControl.dll", EntryPoint = "IOCtrl_UninitializeCANBusIO", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint UninitializeCANBusIO();

        /// <summary>
        /// The caller supplies a byte buffer and its size, and the native side reports a byte count
        /// through uintWrittenSize. The two calls below use the same buffer pattern.
        /// </summary>
        [DllImport("hmapiIOControl.dll", EntryPoint = "IOCtrl_SendJ1939PGNCommand", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint SendJ1939PGNCommand(int intCanID, string stringCommand, [MarshalAs(UnmanagedType.LPArray, SizeConst = 1024)] ref byte[] bytearrBuffer, uint uintBufferSize, ref uint uintWrittenSize);

        [DllImport("hmapiIOControl.dll", EntryPoint = "IOCtrl_SendCommandToInterpreter", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint SendCommandToInterpreter(int intCanID, string stringCommand, [MarshalAs(UnmanagedType.LPArray, SizeConst = 1024)] ref byte[] bytearrBuffer, uint uintBufferSize, ref uint uintWrittenSize);

        /// <summary>
        /// Same buffer pattern as the two calls above, but without a CAN ID argument.
        /// </summary>
        [DllImport("hmapiIOControl.dll", EntryPoint = "IOCtrl_SendCANBusIOCommand", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint SendCANBusIOCommand(string stringCommand, [MarshalAs(UnmanagedType.LPArray, SizeConst = 1024)] ref byte[] bytearrBuffer, uint uintBufferSize, ref uint uintWrittenSize);

        // for Flash using
        [DllImport("hmapiIOControl.dll", EntryPoint = "IOCtrl_ReadFlash", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint ReadFlash(int address, ref uint dwValue);

        /// <summary>
        /// Writes one 32-bit value at an int address; ReadFlash above returns such a value through
        /// its ref parameter.
        /// </summary>
        [DllImport("hmapiIOControl.dll", EntryPoint = "IOCtrl_WriteFlash", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint WriteFlash(int address, uint dwValue);

        [DllImport("hmapiIOControl.dll", EntryPoint = "IOCtrl_SASCommand", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint SASCommand();

        /// <summary>
        /// The bool uses default P/Invoke marshalling as a 4-byte Win32 BOOL, which the native
        /// function must expect.
        /// </summary>
        [DllImport("hmapiIOControl.dll", EntryPoint = "IOCtrl_SetCANTerminator", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint SetCANTerminator(int iPort, bool blStatus);

        /// <summary>
        /// The state comes back through the ref bool, also marshalled as a 4-byte BOOL.
        /// </summary>
        [DllImport("hmapiIOControl.dll", EntryPoint = "IOCtrl_GetCANTerminator", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GetCANTerminator(int iPort, ref bool blStatus);

        [DllImport("hmapiIOControl.dll", EntryPoint = "IOCtrl_SetCOMTerminator", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint SetCOMTerminator(int iPort, bool blStatus);

        [DllImport("hmapiIOControl.dll", EntryPoint = "IOCtrl_GetCOMTerminator", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GetCOMTerminator(int iPort, ref bool blStatus);

        /// <summary>
        /// These declarations give no EntryPoint, so the native export must carry exactly the
        /// method's name, including its case.
        /// </summary>
        [DllImport("hmapiIOControl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint suio_readEC(uint dwPageCmd, uint dwIndex, byte uByte);
        [DllImport("hmapiIOControl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint suio_writeEC(uint dwPageCmd, uint dwIndex, byte uData);

        /// <summary>
        /// The result arrives in ReturnData by reference, separate from the uint status.
        /// </summary>
        [DllImport("hmapiIOControl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint suio_readSMI(uint uECCode, uint Command, uint TriggerCode, ref uint ReturnData);
        [DllImport("hmapiIOControl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint suio_writeSMI(uint uECCode, uint Command, uint TriggerCode);
        /// <summary>
        /// Returns one CMOS byte through the ref parameter, and the index selects the location.
        /// </summary>
        [DllImport("hmapiIOControl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint suio_ReadCMOSBank2(uint dwIndex, ref byte byData);
        [DllImport("hmapiIOControl.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint suio_WriteCMOSBank2(uint dwIndex, byte uData);

    }
}
