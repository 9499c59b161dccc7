# make: builds every part and the stand-ins. make test: also runs all tests, under an X display.
export LD_LIBRARY_PATH := $(CURDIR)/stubs/bin$(if $(LD_LIBRARY_PATH),:$(LD_LIBRARY_PATH))

all:
	$(MAKE) -C stubs
	dotnet build TSWebCam.sln

test: all
	if [ -n "$$DISPLAY" ]; then dotnet test TSWebCam.sln --no-build; \
	else xvfb-run -a dotnet test TSWebCam.sln --no-build; fi

clean:
	$(MAKE) -C stubs clean
	dotnet clean TSWebCam.sln

.PHONY: all test clean
