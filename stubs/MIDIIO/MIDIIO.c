/* Stand-in for MIDIIO.dll, the native MIDI I/O library, which is a device library not to be had
 * here: two output ports; a message put to an open port is written to standard error as one line
 * of hex bytes. Only the output calls that the view model makes are exported. */
#include <stdio.h>
#include <string.h>

typedef struct {
	const char* name;
	int open;
} MIDIOut;

static MIDIOut ports[] = { { "MIDIIO Stand-in Port 1", 0 }, { "MIDIIO Stand-in Port 2", 0 } };
#define PORT_NUM ((int)(sizeof(ports) / sizeof(ports[0])))

int MIDIOut_GetDeviceNum(void) {
	return PORT_NUM;
}

int MIDIOut_GetDeviceName(int lIndex, char* pszDeviceName, int lLen) {
	if (lIndex < 0 || lIndex >= PORT_NUM || pszDeviceName == NULL || lLen <= 0) {
		return 0;
	}
	strncpy(pszDeviceName, ports[lIndex].name, lLen - 1);
	pszDeviceName[lLen - 1] = '\0';
	return (int)strlen(pszDeviceName);
}

MIDIOut* MIDIOut_Open(const char* pszDeviceName) {
	for (int i = 0; i < PORT_NUM; i++) {
		if (pszDeviceName != NULL && strcmp(pszDeviceName, ports[i].name) == 0) {
			ports[i].open = 1;
			return &ports[i];
		}
	}
	return NULL;
}

int MIDIOut_Close(MIDIOut* pMIDIOut) {
	if (pMIDIOut == NULL || !pMIDIOut->open) {
		return 0;
	}
	pMIDIOut->open = 0;
	return 1;
}

int MIDIOut_PutMIDIMessage(MIDIOut* pMIDIOut, const unsigned char* pMessage, int lLen) {
	if (pMIDIOut == NULL || !pMIDIOut->open || pMessage == NULL || lLen <= 0) {
		return 0;
	}
	for (int i = 0; i < lLen; i++) {
		fprintf(stderr, i == 0 ? "%02X" : " %02X", pMessage[i]);
	}
	fprintf(stderr, "\n");
	return lLen;
}
