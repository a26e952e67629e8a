// Stand-in for the maker's DeviceAdapter library (namespace DeviceAdapter): CDeviceAdapter, the
// connection to one InMotion autosampler, written from the InMotion service's calls; not the library.
// It opens the instrument on the given port and hands each call to it; here the instruments are the
// simulated ones of stubs/CInMotionServiceDLL plugged in on a port name.
using CInMotionServiceDLL;

namespace DeviceAdapter
{
    /// <summary>
    /// Connection to one InMotion instrument. Queries return at once; commands are answered by a
    /// reply message (and moves by a position reached message) that receiveMessage delivers.
    /// Every call throws CDeviceAdapterException without a connection or when the instrument
    /// rejects it.
    /// </summary>
    public class CDeviceAdapter
    {
        private InMotionInstrument instrument;

        /// <summary>
        /// Opens the instrument on the port (e.g. COM5 or /dev/ttyACM0).
        /// </summary>
        public void connect(string port)
        {
            InMotionInstrument found = InMotionInstrument.Find(port);
            if (found == null)
            {
                throw new CDeviceAdapterException("eErrorCode_Autosampler_NotConnected, Port:" + port + ", no InMotion instrument answers on this port");
            }
            found.open();
            instrument = found;
        }

        public void disconnect()
        {
            if (instrument != null)
            {
                instrument.close();
                instrument = null;
            }
        }

        public bool isConnected()
        {
            return instrument != null && instrument.IsOpen;
        }

        private InMotionInstrument Instr
        {
            get
            {
                if (instrument == null || !instrument.IsOpen)
                {
                    throw new CDeviceAdapterException("eErrorCode_Autosampler_NotConnected, Port:, no connection to the instrument");
                }
                return instrument;
            }
        }

        /// <summary>
        /// Next message of the instrument, or null if none arrives within the timeout.
        /// </summary>
        public ModernTimesMessage receiveMessage(int timeoutMs) { return Instr.receiveMessage(timeoutMs); }

        #region state and identification
        public int getState() { return Instr.getState(); }
        public ModernTimesFatalError getLastError() { return Instr.getLastError(false); }
        public ModernTimesFatalError getLastStoredError() { return Instr.getLastError(true); }
        public ModernTimesInstrumentInfo getInstrumentInfo() { return Instr.getInstrumentInfo(); }
        public void setSerialNumber(string serialNumber) { Instr.setSerialNumber(serialNumber); }
        public void setDeviceType(uint deviceType) { Instr.setDeviceType(deviceType); }
        public string getServiceDate(bool next) { return Instr.getServiceDate(next); }
        public void setServiceDate(bool next, string date) { Instr.setServiceDate(next, date); }
        public int getTitrationHead() { return Instr.getTitrationHead(); }
        public void getOptions(ModernTimesOptions options) { Instr.getOptions(options); }
        public FirmwareInformation getFirmwareVersion() { return Instr.getFirmwareVersion(); }
        public FirmwareInformation getFirmwareFileVersion(string file) { return Instr.getFirmwareFileVersion(file); }
        public void updateFirmware(string file) { Instr.updateFirmware(file); }
        public void sendLifeSign(uint counter) { Instr.sendLifeSign(counter); }
        #endregion

        #region sensors and channels
        public int getSensorValueTest(uint sensorId) { return Instr.getSensorValueTest(sensorId, 0); }
        public int getSensorValueTest(uint sensorId, int index) { return Instr.getSensorValueTest(sensorId, index); }
        public void setSensorValueTest(uint sensorId, int value) { Instr.setSensorValueTest(sensorId, value); }
        public int getChannelPresent(uint channel) { return Instr.getChannelPresent(channel); }
        public uint getChannelType(uint channel) { return Instr.getChannelType(channel); }
        public ulong getChannelOneWireUid(uint channel) { return Instr.getChannelOneWireUid(channel); }
        public void setChannelSpeed(uint channel, uint speed, uint direction) { Instr.setChannelSpeed(channel, speed, direction); }
        public void setChannelState(uint channel, bool on) { Instr.setChannelState(channel, on); }
        public void setChannelStateWithNotif(uint channel, bool on) { Instr.setChannelStateWithNotif(channel, on); }
        #endregion

        #region rack, towers and arms
        public ModernTimesRackInfo getRackInfo(uint index) { return Instr.getRackInfo(); }
        public int getRackPresent() { return Instr.getRackPresent(); }
        public void setRackType(uint rackType, bool writeRfid) { Instr.setRackType(rackType, writeRfid); }
        public string readRfidInventory(uint index) { return Instr.readRfidInventory(index); }
        public ModernTimesSampleReaderData readSampleReader(uint reader) { return Instr.readSampleReader(reader); }
        public ModernTimesTowerTypeInfo getTowerType(uint tower) { return Instr.getTowerType(tower); }
        public int getAbsPosition(uint motorId) { return Instr.getAbsPosition(motorId); }
        public uint getActualBeaker() { return Instr.getActualBeaker(); }
        public int getMotorAdjustment(uint motorId) { return Instr.getMotorAdjustment(motorId, false); }
        public int getMotorDefaultAdjustment(uint motorId) { return Instr.getMotorAdjustment(motorId, true); }
        public void setMotorAdjustment(uint motorId, int value) { Instr.setMotorAdjustment(motorId, value); }
        public void resetMechanics() { Instr.resetMechanics(); }
        public void moveLiftToPosition(uint tower, uint positionId, uint offset) { Instr.moveLiftToPosition(tower, positionId, offset); }
        public void moveRackToPosition(uint beaker, uint direction) { Instr.moveRackToPosition(beaker, direction); }
        public void moveArmToPosition(uint arm, uint positionId) { Instr.moveArmToPosition(arm, positionId); }
        public void sendMotorTestCommand(uint motorId, uint command, uint parameter, uint value) { Instr.sendMotorTestCommand(motorId, command, parameter, value); }
        public void setBeakerHeight(uint tower, uint beakerHeight) { Instr.setBeakerHeight(tower, beakerHeight); }
        public void setMaxLiftSpeed(uint tower, uint slow) { Instr.setMaxLiftSpeed(tower, slow); }
        #endregion

        #region KF oven and gas flow
        public void setTargetTemperatureAndSlope(float temperature, float slope) { Instr.setTargetTemperatureAndSlope(temperature, slope); }
        public void stopOven() { Instr.stopOven(); }
        public float getTemperature() { return Instr.getTemperature(); }
        public int getOvenState() { return Instr.getOvenState(); }
        public int getOvenTestCommand(uint command) { return Instr.getOvenTestCommand(command); }
        public void setOvenTestCommand(uint command, uint value) { Instr.setOvenTestCommand(command, value); }
        public void setGasFlowRate(float rate) { Instr.setGasFlowRate(rate); }
        public float getGasFlowRate() { return Instr.getGasFlowRate(); }
        public void gasFlowAdjustment(uint step, float value) { Instr.gasFlowAdjustment(step, value); }
        public void saveGasFlowAdjustment() { Instr.saveGasFlowAdjustment(); }
        #endregion
    }
}
